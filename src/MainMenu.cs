/*
 * Drives the title screen. Its buttons open the servers, controls, settings and credits menus
 * through the client manager, start a local server process for single play, or end the game. On
 * Initialize, two coroutines run side by side, each fetching text from a URL picked by
 * ShManager.RandomURL. One fills the news label. The other compares the fetched version string
 * with the local one and turns the label red on a mismatch.
 */
using System.Collections;
using System.IO;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public class MainMenu : Menu {
    [SerializeField]
    GameObject serversMenu;

    [SerializeField]
    GameObject controlsMenu;

    [SerializeField]
    GameObject settingsMenu;

    [SerializeField]
    GameObject creditsMenu;

    [SerializeField]
    Text newsText;

    [SerializeField]
    Text versionText;

    public void Multiplayer() {
        manager.clManager.ShowMenu(serversMenu);
    }

    public void Singleplayer() {
        // The connect coroutine runs on the manager, not on this menu, because DestroyMenu below
        // destroys this GameObject, and that would stop any coroutine it owns.
        manager.StartCoroutine(manager.clManager.ConnectLocalHostDelay());
        // Starts a second process whose batchmode, singleplayer and nographics arguments are
        // joined by single spaces.
        System.Diagnostics.Process.Start(manager.svManager.AbsolutePath(manager.applicationName), manager.batchmodeArgument + " " + manager.singleplayerArgument + " " + manager.nographicsArgument);

        DestroyMenu();
    }

    public void Controls() {
        manager.clManager.ShowMenu(controlsMenu);
    }

    public void Settings() {
        manager.clManager.ShowMenu(settingsMenu);
    }

    public void Credits() {
        manager.clManager.ShowMenu(creditsMenu);
    }

    public void Quit() {
        // Killing the process ends the game at once, without going through Unity's normal quit
        // path.
        System.Diagnostics.Process.GetCurrentProcess().Kill();
    }

    public override void Initialize(ShManager manager, object[] args) {
        base.Initialize(manager, args);

        StartCoroutine(GetVersion());
        StartCoroutine(GetNews());
    }

    IEnumerator GetNews() {
        using (WWW www = new WWW(ShManager.RandomURL(manager.newsURL))) {
            yield return www;

            newsText.text = string.Empty;

            using (MemoryStream memStream = new MemoryStream(www.bytes)) {
                newsText.text = Encoding.UTF8.GetString(memStream.ToArray());
            }
        }
    }

    IEnumerator GetVersion() {
        using (WWW www = new WWW(ShManager.RandomURL(manager.versionURL))) {
            yield return www;

            using (MemoryStream memStream = new MemoryStream(www.bytes)) {
                // Trim strips surrounding whitespace, so a reply of "x\n" still equals a local
                // version of "x".
                string serverVersion = Encoding.UTF8.GetString(memStream.ToArray()).Trim();

                // An empty reply counts as no mismatch and goes to the else branch, which leaves
                // the label empty. Example: local "1.0" against server "1.1" shows "1.0->1.1" in
                // red.
                if (!string.IsNullOrEmpty(serverVersion) && serverVersion != manager.version) {
                    manager.clManager.ShowGameMessage("ERROR: Old Version - Must update to play online");

                    versionText.text = manager.version + "->" + serverVersion;
                    versionText.color = Color.red;
                }
                else {
                    versionText.text = serverVersion;
                }
            }
        }
    }

    /// <summary>
    /// Destroying only, without calling the base CloseMenu, skips the call back to StartMainMenu
    /// when not a client.
    /// </summary>
    public override void CloseMenu() {
        DestroyMenu();
    }
}
