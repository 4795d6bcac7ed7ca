/*
 * Shows one key binding as its function name and key, and disables the button when the binding is
 * not editable. Remap opens the controls menu's remap panel for this binding. Set Default restores
 * the binding from the manager's default map and refills the controls menu so the labels show the
 * new key.
 */
using UnityEngine;
using UnityEngine.UI;

public class ClControlButton : ClButton
{
    [SerializeField]
    private Text functionLabel;
    [SerializeField]
    private Text keyLabel;

    private ControlInfo controlInfo;

    public override void RefreshActions()
    {
        actions.Add(new Action("Remap", TrueTest, RemapAction));
        actions.Add(new Action("Set Default", TrueTest, SetDefaultAction));
    }

    public override void Initialize(ButtonInfo buttonInfo)
    {
        base.Initialize(buttonInfo);

        controlInfo = (ControlInfo)buttonInfo;
        functionLabel.text = controlInfo.keyInput.functionName;
        keyLabel.text = controlInfo.keyInput.key.ToString();

        // A non-editable binding still gets its labels filled; only interaction is turned off.
        if (!controlInfo.keyInput.editable)
        {
            button.interactable = false;
        }
    }

    protected void RemapAction()
    {
        ((ControlsMenu)buttonInfo.manager.clManager.currentMenu).RemapPanel(controlInfo.keyInput);
    }

    protected void SetDefaultAction()
    {
        ((ControlInfo)buttonInfo).keyInput.SetDefault(buttonInfo.manager.clManager.defaultMap);
        ((ControlsMenu)buttonInfo.manager.clManager.currentMenu).Refill();
    }
}
