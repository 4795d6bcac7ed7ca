/*
 * Shows a server's name, player count, maximum, status and ping, and keeps the server list ordered
 * by ascending ping. Join closes the menu and connects to the server's stored address.
 */
using UnityEngine;
using UnityEngine.UI;

public class ClServerButton : ClButton
{
    [SerializeField]
    private Text serverNameLabel;
    [SerializeField]
    private Text playersLabel;
    [SerializeField]
    private Text maxLabel;
    [SerializeField]
    private Text statusLabel;
    [SerializeField]
    private Text pingLabel;

    private ServerInfo serverInfo;

    public override void RefreshActions()
    {
        actions.Add(new Action("Join Server", TrueTest, JoinServerAction));
    }

    public override void Initialize(ButtonInfo buttonInfo)
    {
        base.Initialize(buttonInfo);

        serverInfo = (ServerInfo)buttonInfo;
        serverNameLabel.text = serverInfo.serverName;
        playersLabel.text = serverInfo.players.ToString();
        maxLabel.text = serverInfo.max.ToString();
        statusLabel.text = serverInfo.status;
        pingLabel.text = serverInfo.ping.ToString();

        // Move server buttons to correct position, sorted by ping.
        int index = 0;

        foreach (Transform child in buttonInfo.parent)
        {
            ClServerButton serverButton = child.GetComponent<ClServerButton>();
            
            // Children without a ClServerButton are counted and passed over. The button goes
            // before the first server whose ping is equal or higher, so pings 20, 50, 90 and a new
            // 60 give index 2.
            if (serverButton && serverButton.serverInfo.ping >= serverInfo.ping)
            {
                break;
            }

            index++;
        }

        buttonTransform.SetSiblingIndex(index);
    }

    protected void JoinServerAction()
    {
        // The menu is closed first, then a connection starts to this server's address.
        buttonInfo.manager.clManager.DestroyCurrentMenu();
        string address = serverInfo.address;
        buttonInfo.manager.clManager.ConnectToServer(address);
    }
}
