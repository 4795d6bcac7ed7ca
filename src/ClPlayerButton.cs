/*
 * Shows one player's ID, name and job, with the job label in the job's colour and the local
 * player's ID and name in yellow. Vote Kick is offered to everyone, while kick, ban, restrain,
 * teleport and remove-job are gated by AdminTest. Each action sends a reliable message carrying
 * the target player's ID to the server.
 */
using UnityEngine;
using UnityEngine.UI;

public class ClPlayerButton : ClButton
{
    [SerializeField]
    private Text IDLabel;
    [SerializeField]
    private Text nameLabel;
    [SerializeField]
    private Text jobLabel;

    public PlayerInfo playerInfo;

    public override void RefreshActions()
    {
        actions.Add(new Action("Vote Kick", TrueTest, VoteKickAction));
        actions.Add(new Action("Kick", AdminTest, KickAction));
        actions.Add(new Action("Ban", AdminTest, BanAction));
        actions.Add(new Action("Restrain", AdminTest, RestrainAction));
        actions.Add(new Action("Teleport", AdminTest, TeleportAction));
        actions.Add(new Action("Remove Job", AdminTest, RemoveJobAction));
    }

    public override void Initialize(ButtonInfo buttonInfo)
    {
        base.Initialize(buttonInfo);

        playerInfo = (PlayerInfo)buttonInfo;
        IDLabel.text = playerInfo.player.ID.ToString();
        nameLabel.text = playerInfo.player.username;
        jobLabel.text = playerInfo.player.job.info.jobName;

        // Reference comparison picks out the local player's own row.
        if (playerInfo.player == playerInfo.manager.clManager.myPlayer)
        {
            Color color = Color.yellow;
            nameLabel.color = color;
            IDLabel.color = color;
        }

        jobLabel.color = playerInfo.player.job.info.jobColor;
    }

    private void ColorPlayer(Color color)
    {
        Text[] labels = { IDLabel, nameLabel, jobLabel };

        foreach (Text label in labels)
        {
            label.color = color;
        }
    }

    /// <summary>
    /// Admin actions show only when the local player is an admin and the row belongs to someone
    /// else, so an admin never sees them on their own row.
    /// </summary>
    protected bool AdminTest()
    {
        return buttonInfo.manager.clManager.myPlayer.admin && playerInfo.player != buttonInfo.manager.clManager.myPlayer;
    }

    protected void VoteKickAction()
    {
        // The byte value is written ahead of the target ID in the vote-kick message.
        buttonInfo.manager.clManager.SendToServer(Channel.Reliable, MessageTypes.StartVote, (byte)1, playerInfo.player.ID);
    }

    /// <summary>
    /// Nothing changes locally; the client only sends the request with the player's ID.
    /// </summary>
    protected void KickAction()
    {
        buttonInfo.manager.clManager.SendToServer(Channel.Reliable, MessageTypes.AdminKick, playerInfo.player.ID);
    }

    protected void BanAction()
    {
        buttonInfo.manager.clManager.SendToServer(Channel.Reliable, MessageTypes.AdminBan, playerInfo.player.ID);
    }

    protected void RestrainAction()
    {
        buttonInfo.manager.clManager.SendToServer(Channel.Reliable, MessageTypes.Restrain, playerInfo.player.ID);
    }

    protected void TeleportAction()
    {
        buttonInfo.manager.clManager.SendToServer(Channel.Reliable, MessageTypes.AdminTeleport, playerInfo.player.ID);
    }

    protected void RemoveJobAction()
    {
        buttonInfo.manager.clManager.SendToServer(Channel.Reliable, MessageTypes.AdminRemoveJob, playerInfo.player.ID);
    }
}
