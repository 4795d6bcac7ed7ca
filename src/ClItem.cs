using System.Collections.Generic;
using UnityEngine;

public abstract class ClItem : ClEntity
{
    [System.NonSerialized] public ItemInfo buttonInfo;
    [System.NonSerialized] public InventoryMenu inventoryMenu;

    public void SetLayer(int layer)
    {
        if (entity.renderers != null)
        {
            foreach (Renderer renderer in entity.renderers)
            {
                renderer.gameObject.layer = layer;
            }
        }
    }

    // Sets the actions for the clEntity.
    public override void RefreshActions()
    {
        actions.Add(new Action("Remove One", RemoveTest, RemoveOneAction));
        actions.Add(new Action("Remove All", RemoveTest, RemoveAllAction));
        actions.Add(new Action("Remove X", RemoveTest, RemoveXAction));

        actions.Add(new Action("Take One", TakeTest, TakeOneAction));
        actions.Add(new Action("Take All", TakeTest, TakeAllAction));
        actions.Add(new Action("Take X", TakeTest, TakeXAction));

        actions.Add(new Action("Sell One", SellTest, RemoveOneAction));
        actions.Add(new Action("Sell All", SellTest, RemoveAllAction));
        actions.Add(new Action("Sell X", SellTest, RemoveXAction));

        actions.Add(new Action("Buy One", BuyTest, TakeOneAction));
        actions.Add(new Action("Buy All", BuyTest, TakeAllAction));
        actions.Add(new Action("Buy X", BuyTest, TakeXAction));

        actions.Add(new Action("Get Item Value", GetItemValueTest, GetItemValueAction));

        base.RefreshActions();
    }

    // Determines if the clEntity can be collected.
    protected override bool CollectTest()
    {
        return base.CollectTest() && buttonInfo == null;
    }

    private void GiveAmount(int count)
    {
        inventoryMenu.GiveAmount(entity.index, count);
    }

    private void TakeAmount(int count)
    {
        inventoryMenu.TakeAmount(entity.index, count);
    }

    // Assigns the clEntity to a button.
    public void InitializeButton(ItemInfo buttonInfo)
    {
        this.buttonInfo = buttonInfo;
        inventoryMenu = (InventoryMenu)buttonInfo.manager.clManager.currentMenu;
        entity.DestroyExtras();
        actions = new List<Action>();
        RefreshActions();
    }

    // Determines if clEntity has a refrence to a button.
    protected bool ButtonTest()
    {
        return buttonInfo != null;
    }

    // Determines if clEntity can be removed.
    protected bool RemoveTest()
    {
        return ButtonTest() && buttonInfo.type == ButtonType.Mine && !buttonInfo.myPlayer.lockedTrade;
    }

    // Determines if the object can be taken.
    protected bool TakeTest()
    {
        return ButtonTest() && buttonInfo.type == ButtonType.Others && !buttonInfo.myPlayer.lockedTrade;
    }

    // Determines if the object can be sold.
    protected bool SellTest()
    {
        return ButtonTest() &&
            buttonInfo.invItem.item.index != buttonInfo.manager.money.index &&
            buttonInfo.type == ButtonType.Sellable;
    }

    // Determines if the object can be bought.
    protected bool BuyTest()
    {
        return ButtonTest() &&
            buttonInfo.invItem.item.index != buttonInfo.manager.money.index &&
            buttonInfo.type == ButtonType.Buyable;
    }

    // Removes a single clEntity from a button.
    protected void RemoveOneAction()
    {
        GiveAmount(1);
    }

    // Removes all of the clEntity from a button.
    protected void RemoveAllAction()
    {
        GiveAmount(buttonInfo.invItem.count);
    }

    // Removes a set amount of clEntity from a button.
    protected void RemoveXAction()
    {
        inventoryMenu.AmountPanel(RemoveXButton);
    }

    // Activates when the removeX input confirm button is pressed.
    protected void RemoveXButton()
    {
        GiveAmount(inventoryMenu.GetCurrentAmount());
        inventoryMenu.DestroyAmountPanel();
    }

    // Takes a single clEntity from a button.
    protected void TakeOneAction()
    {
        TakeAmount(1);
    }

    // Takes all of the clEntity from a button.
    protected void TakeAllAction()
    {
        TakeAmount(buttonInfo.invItem.count);
    }

    // Takes a set amount of clEntity from a button.
    protected void TakeXAction()
    {
        inventoryMenu.AmountPanel(TakeXButton);
    }

    // Activates when takeX input confirm button is pressed.
    protected void TakeXButton()
    {
        TakeAmount(inventoryMenu.GetCurrentAmount());
        inventoryMenu.DestroyAmountPanel();
    }

    // Determines if clEntity can be valued.
    protected bool GetItemValueTest()
    {
        return ButtonTest() &&
            buttonInfo.invItem.item.index != buttonInfo.manager.money.index &&
            buttonInfo.type == ButtonType.Sellable;
    }

    // Sends a query item value request for the clEntity.
    protected void GetItemValueAction()
    {
        buttonInfo.manager.clManager.SendToServer(Channel.Reliable, MessageTypes.GetItemValue, entity.index);
    }
}
