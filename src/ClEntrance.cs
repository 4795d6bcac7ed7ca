/*
 * Offers an Enter action, listed before base actions, to a player on foot and outside. Choosing it
 * sends a reliable Enter request with this entrance's ID.
 */
using UnityEngine;

public class ClEntrance : ClDoor
{
    public override void RefreshActions()
    {
        actions.Add(new Action("Enter", EnterPlaceTest, EnterPlaceAction));

        base.RefreshActions();
    }

    protected virtual bool EnterPlaceTest()
    {
        return !clManager.myPlayer.curTransport && clManager.myPlayer.IsOutside();
    }

    protected void EnterPlaceAction()
    {
        clManager.SendToServer(Channel.Reliable, MessageTypes.EnterPlace, entity.ID);
    }
}
