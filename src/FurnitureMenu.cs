/*
 * Inventory screen whose main list shows the manager's furniture items, with a title counting the
 * player's apartment items against the limit.
 */
using UnityEngine;
using UnityEngine.UI;

public class FurnitureMenu : InventoryMenu
{
    [SerializeField]
    Text titleText;

    protected override void FillMainItems(ShItem item)
    {
        int count = myPlayer.ApartmentCount();
        titleText.text = "Furniture (" + count + "/" + manager.apartmentLimit + ")";
        if (count > manager.apartmentLimit)
        {
            // Red only when the count exceeds the limit; reaching it exactly stays white.
            titleText.color = Color.red;
        }
        else
        {
            titleText.color = Color.white;
        }
        foreach (ShFurniture furniture in manager.furnitureItems)
        {
            InventoryItem invItem = new InventoryItem(furniture, 0, furniture.value);
            // With no item every entry is listed; otherwise only the matching index.
            if (!item || furniture.index == item.index)
            {
                CreateButton(new ItemInfo(manager, contentPanel, invItem, true, furniture.sortIndex.ToString(), ButtonType.Disabled));
            }
        }
    }
}
