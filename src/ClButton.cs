/*
 * Base for menu list buttons. Initialize(ButtonInfo) stores the info and caches the current menu
 * as a ListMenu (null if it is another menu type), then builds the action list. ShowActionMenu
 * opens an action menu for the target actionable, and selecting any button closes that menu.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public abstract class ClButton : ClActionable, ISelectHandler
{
    [SerializeField]
    protected Button button;
    public RectTransform buttonTransform;

    protected ListMenu currentMenu;
    protected ButtonInfo buttonInfo;

    public virtual void Initialize(ButtonInfo buttonInfo)
    {
        this.buttonInfo = buttonInfo;
        currentMenu = buttonInfo.manager.clManager.currentMenu as ListMenu;
        Initialize();
    }

    /// <summary>
    /// Subclasses may point the action menu at another object; by default it is the button itself.
    /// </summary>
    protected virtual ClActionable GetTargetActionable()
    {
        return this;
    }

    public void ShowActionMenu()
    {
        buttonInfo.manager.clManager.ButtonActionMenu(GetTargetActionable());
    }

    public void OnSelect(BaseEventData eventData)
    {
        buttonInfo.manager.clManager.DestroyActionMenu();
    }
}
