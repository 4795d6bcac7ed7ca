using System;
using UnityEngine;

public class ShVault : ShEntity 
{
    // Vault states.
    public const byte Blown = 0;
    public const byte Open = 1;
    public const byte Bombed = 2;

    public ClVault clVault;
    public SvVault svVault;

    // The vault door that moves when the vault is blown.
    [SerializeField] protected Transform vaultTransform;

    [NonSerialized] public byte vaultState = Open;

    // Sets the vault state and moves the door to match.
    public void SetVault(byte newState)
    {
        vaultState = newState;
        if (newState == Blown)
        {
            vaultTransform.localPosition = Vector3.right - Vector3.forward;
            vaultTransform.localRotation = Quaternion.Euler(90, 0, 0);
        }
        else
        {
            vaultTransform.localPosition = Vector3.zero;
            vaultTransform.localRotation = Quaternion.identity;
        }
    }
}
