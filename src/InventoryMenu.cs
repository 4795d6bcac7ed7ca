/*
 * Base for two-sided inventory screens. Initialize spawns the player's own inventory panel,
 * registers both grids, sizes their cells and then fills. FillButtons lists the player's own items
 * in that panel and leaves the other side to FillMainItems. An item argument narrows clearing and
 * filling to that item index, and one amount panel at a time can read a number.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public abstract class InventoryMenu : ListMenu
{
    [SerializeField]
    GameObject myInventoryPrefab;
    [SerializeField]
    GameObject amountPanel;
    protected List<GridLayoutGroup> gridLayoutGroups = new List<GridLayoutGroup>();
    [SerializeField]
    protected ButtonType myButtonType;
    protected ShPlayer myPlayer;
    protected MyInventory myInventory;
    AmountPanel currentAmountPanel;

    protected void OnRectTransformDimensionsChange()
    {
        foreach (GridLayoutGroup grid in gridLayoutGroups)
        {
            RectTransform panelRT = grid.transform as RectTransform;
            // Square cells fill each row: width 400, 4 columns and spacing 10 give 400/4 - 10 =
            // 90. Before Initialize the list is empty and nothing changes.
            float cellWidth = panelRT.rect.width / grid.constraintCount - grid.spacing.x;
            grid.cellSize = new Vector2(cellWidth, cellWidth);
        }
    }

    protected abstract void FillMainItems(ShItem item);

    /// <summary>
    /// Empty by default; subclasses may override to act on an item index and amount.
    /// </summary>
    public virtual void GiveAmount(int index, int amount)
    {

    }

    public virtual void TakeAmount(int index, int amount)
    {

    }

    public override void ClearButtons(params object[] args)
    {
        ShItem specificItem;
        if (args.Length > 0)
        {
            // A non-ShItem argument yields null here and so clears every button.
            specificItem = args[0] as ShItem;
        }
        else
        {
            specificItem = null;
        }
        for (int i = buttonList.Count - 1; i >= 0; i--)
        {
            ClButton child = buttonList[i];
            if (specificItem)
            {
                ClItemButton itemButton = child as ClItemButton;
                // Only item buttons whose item index matches are destroyed; others stay.
                if (!itemButton || itemButton.itemInfo.invItem.item.index != specificItem.index)
                {
                    continue;
                }
            }
            Destroy(child.gameObject);
            buttonList.RemoveAt(i);
        }
    }

    public void UpdateWeightText()
    {
        myInventory.weightText.text = myPlayer.weight + "/" + myPlayer.weightLimit + "kg";
        // Shown in red only when weight is above the limit.
        if (myPlayer.weight > myPlayer.weightLimit)
        {
            myInventory.weightText.color = Color.red;
        }
        else
        {
            myInventory.weightText.color = Color.white;
        }
    }

    public override void FillButtons(object[] args)
    {
        ShItem specificItem;
        if (args.Length > 0)
        {
            specificItem = args[0] as ShItem;
        }
        else
        {
            specificItem = null;
        }
        UpdateWeightText();
        foreach (KeyValuePair<int, InventoryItem> item in myPlayer.myItems)
        {
            if (!specificItem || item.Key == specificItem.index)
            {
                // Own items go into the inventory panel rather than contentPanel, with this menu's
                // button type.
                CreateButton(new ItemInfo(manager, myInventory.myInventoryPanel, item.Value, false, item.Value.item.sortIndex.ToString(), myButtonType));
            }
        }
        FillMainItems(specificItem);
    }

    public override void Initialize(ShManager manager, object[] args)
    {
        // These are set before base.Initialize because it calls FillButtons, which needs myPlayer
        // and myInventory.
        myPlayer = manager.clManager.myPlayer;
        GameObject inventoryClone = Instantiate(myInventoryPrefab, transform, false);
        myInventory = inventoryClone.GetComponent<MyInventory>();
        gridLayoutGroups.Add(contentPanel.GetComponent<GridLayoutGroup>());
        gridLayoutGroups.Add(myInventory.myInventoryPanel.GetComponent<GridLayoutGroup>());
        OnRectTransformDimensionsChange();
        base.Initialize(manager, args);
    }

    public void AmountPanel(UnityEngine.Events.UnityAction action)
    {
        // Only one amount panel exists at a time; calls made while it is open add no listener.
        if (!currentAmountPanel)
        {
            GameObject panelClone = Instantiate(amountPanel, transform, false);
            currentAmountPanel = panelClone.GetComponent<AmountPanel>();
            Button okayButton = currentAmountPanel.okayButton;
            okayButton.onClick.AddListener(action);
        }
    }

    public int GetCurrentAmount()
    {
        if (currentAmountPanel)
        {
            int value;
            // Returns 0 when no panel is open or the text is not an integer.
            if (int.TryParse(currentAmountPanel.inputField.text, out value))
            {
                return value;
            }
        }
        return 0;
    }

    public override void DestroyMenu()
    {
        base.DestroyMenu();
        // Once the menu is gone, the other entity's item and trade lists are emptied on this
        // client.
        if (myPlayer.otherEntity)
        {
            myPlayer.otherEntity.myItems.Clear();
            myPlayer.otherEntity.tradeItems.Clear();
        }
    }

    public override void CloseMenu()
    {
        manager.clManager.SendToServer(Channel.Reliable, MessageTypes.StopInventory);
        base.CloseMenu();
    }

    public void DestroyAmountPanel()
    {
        if (currentAmountPanel)
        {
            Destroy(currentAmountPanel.gameObject);
            // Cleared so a later AmountPanel call can create a new panel.
            currentAmountPanel = null;
        }
    }
}
