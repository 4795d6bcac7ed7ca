using UnityEngine;

public class ShPhone : ShUsable
{
    [SerializeField] protected GameObject menu;

    // Determines if the item will create a hit.
    public override bool HitCheck(ref RaycastHit hit)
    {
        if (manager.isServer)
        {
            return true;
        }
        return manager.clManager.currentMenu == null;
    }

    // Activates on a successful hit with an item.
    protected override void HitComplete(RaycastHit hit)
    {
        if (player.IsClientMain())
        {
            manager.clManager.ShowMenu(menu);
        }
    }
}
