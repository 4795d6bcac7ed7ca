using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

public class SvVault : SvEntity 
{
    #region Fields
    public ShVault vault;
    public float bombTimer = 5;
    #endregion

    // Adds the vault state to parameters.
    protected override void ActivateParameters()
    {
        if (activateArgs == null)
            activateArgs = new object[3];
        activateArgs[2] = vault.vaultState;
        
        base.ActivateParameters();
    }

    // Sets up the vault if it is ever bombed.
    public void SvSetVault(byte setting)
    {
        // Update server
        vault.SetVault(setting);

        // Run all processes
        if (setting == ShVault.Bombed)
        {
            StartCoroutine(BombVault());
        }
        else if (setting == ShVault.Blown)
        {
            ExplosionDamage(12, 400, null);
        }

        // Update clients
        Send(SendTo.LocalOthers, Channel.Reliable, ClPacket.SetVault, vault.ID, setting);
    }

    // Bomb systems
    IEnumerator BombVault()
    {
        // Wait for bomb to blow
        yield return new WaitForSeconds(bombTimer);

        // Blow it
        SvSetVault(ShVault.Blown);

        // Wait for the cleaning crew
        yield return new WaitForSeconds(120);

        // Reset
        SvSetVault(ShVault.Open);
    }
}
