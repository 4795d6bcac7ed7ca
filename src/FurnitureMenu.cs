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
            titleText.color = Color.red;
        }
        else
        {
            titleText.color = Color.white;
        }
        foreach (ShFurniture clFurniture in manager.furnitureItems)
        {
            InventoryItem invItem = new InventoryItem(clFurniture, 0, clFurniture.value);
            if (!item || clFurniture.index == item.index)
            {
                CreateButton(new ItemInfo(manager, contentPanel, invItem, true, clFurniture.sortIndex.ToString(), ButtonType.Disabled));
            }
        }
    }
}
