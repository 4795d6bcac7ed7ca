/*
 * Adds an Access ATM action ahead of the general entity actions; it requests this ATM's balance
 * from the server.
 */
using UnityEngine;

public class ClATM : ClEntity
{
    public override void RefreshActions()
    {
        actions.Add(new Action("Access ATM", TrueTest, AccessATMAction));

        base.RefreshActions();
    }

    protected void AccessATMAction()
    {
        // Only a player with a wanted level of zero sends the request; anyone else gets a
        // locked-account message and nothing is sent.
        if (clManager.myPlayer.wantedLevel == 0)
        {
            clManager.SendToServer(Channel.Reliable, MessageTypes.Balance, entity.ID);
        }
        else
        {
            clManager.ShowGameMessage("Criminal Activity: Account Locked");
        }
    }
}
