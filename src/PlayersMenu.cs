/*
 * Shows one button per non-NPC player and links to the missions, admin and server-info screens.
 * ClearButtons and FillButtons read the same optional argument. With a player in args[0], they
 * remove and rebuild only that player's button, so one row can be refreshed without redrawing the
 * list. With no arguments, the whole list is cleared and rebuilt.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlayersMenu : ListMenu {
    [SerializeField]
    protected Button adminButton;

    public override void Initialize(ShManager manager, object[] args) {
        base.Initialize(manager, args);

        // Read once when the menu opens: the admin button accepts clicks only if the local player
        // has admin set.
        adminButton.interactable = manager.clManager.myPlayer.admin;
    }

    public void MissionsMenu() {
        manager.clManager.ShowMissionsMenu();
    }

    public void ServerInfo() {
        manager.clManager.SendToServer(Channel.Reliable, MessageTypes.RequestServerInfo);
        // The menu closes right after sending; no reply is awaited here.
        DestroyMenu();
    }

    public void AdminMenu() {
        manager.clManager.ShowAdminMenu();
    }

    public override void ClearButtons(object[] args) {
        ShPlayer specificPlayer;

        if (args.Length > 0) {
            specificPlayer = args[0] as ShPlayer;
        }
        else {
            specificPlayer = null;
        }

        // Walking backwards means RemoveAt never shifts entries that have not yet been visited.
        for (int i = buttonList.Count - 1; i >= 0; i--) {
            ClButton button = buttonList[i];

            if (specificPlayer) {
                var playerButton = button as ClPlayerButton;

                // When a player is targeted, buttons that are not player buttons, or that belong
                // to another player, are kept.
                if (!playerButton || playerButton.playerInfo.player != specificPlayer) {
                    continue;
                }
            }

            Destroy(button.gameObject);
            buttonList.RemoveAt(i);
        }
    }

    public override void FillButtons(object[] args) {
        ShPlayer specificPlayer;

        if (args.Length > 0) {
            specificPlayer = args[0] as ShPlayer;
        }
        else {
            specificPlayer = null;
        }

        foreach (ShEntity entity in manager.entities) {
            ShPlayer player = entity as ShPlayer;

            if (player) {
                if (specificPlayer && player != specificPlayer) {
                    continue;
                }

                // NPC players never get a button, even when targeted directly.
                if (player.clPlayer.isNPC) {
                    continue;
                }

                CreateButton(new PlayerInfo(manager, contentPanel, player));
            }
        }
    }
}
