/*
 * Backs the in-game pause screen: disconnecting, opening the controls or settings menus, and
 * requesting suicide from the server.
 */
using UnityEngine;

public class PauseMenu : Menu {
    [SerializeField]
    GameObject controlsMenu;

    [SerializeField]
    GameObject settingsMenu;

    public void Disconnect() {
        manager.clManager.DisconnectSelf();
    }

    public void Suicide() {
        // Dead and restrained players are checked on the client first, so they get a message and
        // no request is sent.
        if (manager.clManager.myPlayer.IsDead()) {
            manager.clManager.ShowGameMessage("Already dead");
        }
        else if (manager.clManager.myPlayer.IsRestrained()) {
            // Restrained is tested only after dead, so a dead and cuffed player sees "Already
            // dead".
            manager.clManager.ShowGameMessage("Cannot suicide when cuffed");
        }
        else {
            manager.clManager.SendToServer(Channel.Reliable, MessageTypes.Suicide);
        }
    }

    public void Controls() {
        manager.clManager.ShowMenu(controlsMenu);
    }

    public void Settings() {
        manager.clManager.ShowMenu(settingsMenu);
    }
}
