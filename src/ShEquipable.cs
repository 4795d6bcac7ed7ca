using UnityEngine;

public class ShEquipable : ShItem
{
    public ClEquipable clEquipable;
    public Grip grip;
    public ShItem ammoItem;
    public float moveSpeed = 1f;

    public virtual bool CanUse()
    {
        return false;
    }

    public virtual void Use()
    {
    }

    // Returns the ammo count as a string, or an empty string if the item uses no ammo.
    public virtual string GetAmmoString()
    {
        if (ammoItem)
        {
            return player.AmmoCount(this).ToString();
        }
        return string.Empty;
    }

    public virtual void UpdateInfo(int delta)
    {
    }
}
