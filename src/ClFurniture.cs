/*
 * Adds client menu actions for placed furniture. Sell is offered only to the owner standing in
 * their own apartment that matches the furniture's place. Buy & Equip is offered while the
 * player's apartment count is under the limit. Both actions send requests to the server.
 */
using UnityEngine;

public class ClFurniture : ClPlaceable {

    public override void RefreshActions () {
        base.RefreshActions();
        actions.Add(new Action("Sell", OwnerTest, RemoveAction));
        actions.Add(new Action("Buy & Equip", BuyFurnitureTest, BuyFurnitureAction));
    }

    protected override bool CollectTest () {
        return base.CollectTest() && OwnerTest();
    }

    protected bool BuyFurnitureTest () {
        return ButtonTest() && buttonInfo.myPlayer.ApartmentCount() < buttonInfo.manager.apartmentLimit;
    }

    protected bool OwnerTest () {
        return clManager && clManager.myPlayer.InOwnApartment() && clManager.myPlayer.ownedPlace == entity.GetPlace();
    }

    protected void RemoveAction () {
        clManager.SendToServer(Channel.Reliable, MessageTypes.RemoveEntity, entity.ID);
    }

    protected void BuyFurnitureAction () {
        buttonInfo.manager.clManager.SendToServer(Channel.Reliable, MessageTypes.BuyFurniture, entity.index);
        // Closes the open menu right after sending, without waiting for any server reply.
        buttonInfo.manager.clManager.DestroyCurrentMenu();
    }
}
