/*
 * Base for menus that show a list of buttons. Subclasses fill the list through CreateButton, which
 * records each button so ClearButtons can destroy it. Refill clears and then fills using the same
 * args.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class ListMenu : Menu
{
    protected List<ClButton> buttonList = new List<ClButton>();
    [SerializeField]
    protected RectTransform contentPanel;
    [SerializeField]
    protected GameObject button;

    protected void CreateButton(ButtonInfo buttonInfo)
    {
        // The parent comes from buttonInfo, so buttons may go outside contentPanel.
        ClButton clButton = Instantiate(button, buttonInfo.parent, false).GetComponent<ClButton>();
        buttonList.Add(clButton);
        clButton.Initialize(buttonInfo);
    }

    public void Refill(params object[] args)
    {
        ClearButtons(args);
        FillButtons(args);
    }

    public virtual void ClearButtons(params object[] args)
    {
        foreach (ClButton child in buttonList)
        {
            Destroy(child.gameObject);
        }
        buttonList.Clear();
    }

    public abstract void FillButtons(params object[] args);

    public override void Initialize(ShManager manager, object[] args)
    {
        base.Initialize(manager, args);
        // Called with no args, so subclasses see an empty array.
        FillButtons();
    }
}
