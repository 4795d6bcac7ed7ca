/*
 * Key binding list: one button per entry in the client's key inputs and a single remap panel at a
 * time, with Confirm or Defaults persisting bindings through PlayerPrefs.
 */
using UnityEngine;

public class ControlsMenu : ListMenu
{
    [SerializeField]
    GameObject remapPanel;
    RemapPanel currentRemapPanel;

    public override void FillButtons(object[] args)
    {
        foreach (KeyInput keyInput in manager.clManager.keyInput)
        {
            CreateButton(new ControlInfo(manager, contentPanel, keyInput));
        }
    }

    public void RemapPanel(KeyInput keyInput)
    {
        // A second remap request is ignored while a panel is still open.
        if (!currentRemapPanel)
        {
            GameObject panelClone = Instantiate(remapPanel, transform, false);
            currentRemapPanel = panelClone.GetComponent<RemapPanel>();
            currentRemapPanel.Initialize(this, keyInput);
        }
    }

    public void Confirm()
    {
        PlayerPrefs.Save();
        CloseMenu();
    }

    public void Defaults()
    {
        foreach (KeyInput keyInput in manager.clManager.keyInput)
        {
            keyInput.SetDefault(manager.clManager.defaultMap);
        }
        PlayerPrefs.Save();
        // Rebuilds the buttons so they show the restored bindings.
        Refill();
    }
}
