/*
 * Offers an Exit action, listed before base actions, to a player on foot and not outside. Choosing
 * it sends a reliable Exit request with this door's ID.
 */
using UnityEngine;

public class ClExit : ClDoor
{
    public override void RefreshActions()
    {
        actions.Add(new Action("Exit", ExitPlaceTest, ExitPlaceAction));

        base.RefreshActions();
    }

    protected bool ExitPlaceTest()
    {
        return !clManager.myPlayer.curTransport && !clManager.myPlayer.IsOutside();
    }

    protected void ExitPlaceAction()
    {
        clManager.SendToServer(Channel.Reliable, MessageTypes.ExitPlace, entity.ID);
    }
}
