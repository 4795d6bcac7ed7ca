using UnityEngine;
using UnityEngine.Networking;

public class ClVault : ClEntity 
{
    #region Fields
    // The hybrid version of this entity
    [SerializeField] private ShVault vault;

    // A reference to the vault's bomb child object.
    [SerializeField] private MeshRenderer bomb;

    // The audio for the bomb and alarms.
    [SerializeField] private AudioSource alarmSound, beepSound, bombSound;

    // Explosion fx
    [SerializeField] private ParticleSystem explosionParticles;
    #endregion

    public override void RefreshActions()
    {
        // Override the BombAction delegate to send bombs at the vault.
        actions.Add(new Action("Bomb", BombTest, BombAction));
        base.RefreshActions();
    }

    // Sets the vault state for animation.
    public override void ClActivateEntity(UnityEngine.Networking.NetworkReader reader)
    {
        base.ClActivateEntity(reader);
        ClSetVault(reader.ReadByte(), false);
    }

    // Updates vault status and visual aspects clientside.
    public void ClSetVault(byte vaultState, bool newAction)
    {
        vault.SetVault(vaultState);
        switch (vault.vaultState)
        {
            case ShVault.Open:
                bomb.enabled = false;
                if (beepSound.isPlaying)
                    beepSound.Stop();
                if (alarmSound.isPlaying)
                    alarmSound.Stop();
                break;

            // Started to bomb vault.
            case ShVault.Bombed:
                bomb.enabled = true;
                if (!beepSound.isPlaying)
                    beepSound.Play();
                if (alarmSound.isPlaying)
                    alarmSound.Stop();
                break;

            // Vault exploded.
            case ShVault.Blown:
                bomb.enabled = false;
                if (newAction)
                {
                    explosionParticles.Play();
                    bombSound.Play();
                }
                    

                if (beepSound.isPlaying)
                    beepSound.Stop();
                if (!alarmSound.isPlaying)
                    alarmSound.Play();
                break;
        }
    }

    // Determines whether the bomb vault action is valid
    protected bool BombTest()
    {
        return vault.vaultState == ShVault.Open && clManager.myPlayer.HasItem(entity.manager.bomb.index);
    }

    // Sets the server to bomb the vault
    protected void BombAction()
    {
        clManager.SendToServer(Channel.Reliable, MessageTypes.ProgressAction, ProgressIndex.Bomb, vault.ID);
    }
}
