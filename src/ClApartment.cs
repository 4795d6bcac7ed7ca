/*
 * Adds apartment actions. A non-owner can Preview, which enters, or Buy. The owner can Sell, and
 * the inherited Enter is limited to the owner.
 */
using UnityEngine;
using UnityEngine.Networking;

public class ClApartment : ClEntrance
{
    [SerializeField]
    protected ShApartment apartment;

    public override void RefreshActions()
    {
        base.RefreshActions();

        actions.Add(new Action("Preview", PreviewTest, EnterPlaceAction));
        actions.Add(new Action("Buy", BuyEntityTest, BuyApartmentAction));
        // Sell uses the owner-only EnterPlaceTest, so it appears exactly when Enter does.
        actions.Add(new Action("Sell", EnterPlaceTest, SellApartmentAction));
    }

    protected override bool BuyEntityTest()
    {
        return clManager.myPlayer.ownedApartment != apartment;
    }

    protected void BuyApartmentAction()
    {
        clManager.SendToServer(Channel.Reliable, MessageTypes.BuyApartment, entity.ID);
    }

    protected bool PreviewTest()
    {
        // Calls the base test directly, because the override below would demand ownership.
        return base.EnterPlaceTest() && clManager.myPlayer.ownedApartment != apartment;
    }

    protected override bool EnterPlaceTest()
    {
        return base.EnterPlaceTest() && clManager.myPlayer.ownedApartment == apartment;
    }

    protected void SellApartmentAction()
    {
        clManager.SendToServer(Channel.Reliable, MessageTypes.SellApartment);
    }
}
