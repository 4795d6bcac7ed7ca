/*
 * Sends the typed timescale to the server and closes; if the text does not parse, the menu stays
 * open.
 */
using UnityEngine.UI;

public class TimescaleMenu : Menu {
    public InputField inputField;

    public void SendTimescale() {
        float timeScale;

        if (float.TryParse(inputField.text, out timeScale)) {
            manager.clManager.SendToServer(Channel.Reliable, MessageTypes.Timescale, timeScale);
            DestroyMenu();
        }
    }
}
