/*
 * Displays one screen mode as width, height, refresh rate and fullscreen. Set Resolution applies
 * the mode and then refills the settings menu after a delay.
 */
using UnityEngine;
using UnityEngine.UI;

public class ClResolutionButton : ClButton
{
    [SerializeField]
    private Text widthLabel;
    [SerializeField]
    private Text heightLabel;
    [SerializeField]
    private Text refreshLabel;
    [SerializeField]
    private Text fullscreenLabel;

    private ResolutionInfo resolutionInfo;

    public override void RefreshActions()
    {
        actions.Add(new Action("Set Resolution", TrueTest, SetResolutionAction));
    }

    public override void Initialize(ButtonInfo buttonInfo)
    {
        base.Initialize(buttonInfo);

        resolutionInfo = (ResolutionInfo)buttonInfo;
        widthLabel.text = resolutionInfo.width.ToString();
        heightLabel.text = resolutionInfo.height.ToString();
        refreshLabel.text = resolutionInfo.refreshRate.ToString();
        fullscreenLabel.text = resolutionInfo.fullscreen.ToString();

        // The button is disabled only when all four values match the current screen. A 1920 by
        // 1080 mode at another refresh rate stays enabled.
        if (resolutionInfo.width == Screen.width &&
            resolutionInfo.height == Screen.height)
        {
            if (resolutionInfo.refreshRate == Screen.currentResolution.refreshRate &&
                resolutionInfo.fullscreen == Screen.fullScreen)
            {
                button.interactable = false;
            }
        }
    }

    protected void SetResolutionAction()
    {
        Screen.SetResolution(resolutionInfo.width, resolutionInfo.height, resolutionInfo.fullscreen, resolutionInfo.refreshRate);
        // Screen.SetResolution applies its change later rather than at once, so the refill runs as
        // a coroutine on this button. The current menu must be a SettingsMenu, or the cast throws.
        StartCoroutine(((SettingsMenu)resolutionInfo.manager.clManager.currentMenu).DelayedRefill());
    }
}
