/*
 * Shows an inventory item with its texture, count and optional price, and places itself among its
 * siblings in ascending numeric order of object name. Hovering spawns a tooltip under the UI root,
 * tinted yellow for illegal items, and leaving or destroying the button removes it. Its own action
 * list stays empty, because the action menu targets a ClItem instantiated from the item's prefab.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ClItemButton : ClButton, IPointerEnterHandler, IPointerExitHandler
{
    [SerializeField]
    private RawImage image;
    [SerializeField]
    private Text valueLabel;
    [SerializeField]
    private Text countLabel;    
    [SerializeField]
    protected GameObject tooltip;

    /// <summary>
    /// The live tooltip instance, or null when none is shown. ShowTooltip and DestroyTooltip check
    /// it so at most one exists.
    /// </summary>
    private GameObject tooltipObject;

    public ItemInfo itemInfo;

    /// <summary>
    /// Removes the tooltip if the button is destroyed while hovered, since the tooltip is parented
    /// to the UI root and not to the button.
    /// </summary>
    private void OnDestroy()
    {
        DestroyTooltip();
    }

    public override void RefreshActions()
    {

    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        ShowTooltip();
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        DestroyTooltip();
    }

    private void ShowTooltip()
    {
        if (!tooltipObject)
        {
            tooltipObject = Instantiate(tooltip, buttonTransform.position, Quaternion.identity, buttonInfo.manager.clManager.UIRect);
            Tooltip tipComp = tooltipObject.GetComponent<Tooltip>();

            if (itemInfo.invItem.item.illegal)
            {
                tipComp.text.color = Color.yellow;
            }

            tipComp.text.text = itemInfo.invItem.item.GetTooltip();
        }
    }

    private void DestroyTooltip()
    {
        if (tooltipObject)
        {
            Destroy(tooltipObject);
            tooltipObject = null;
        }
    }

    public override void Initialize(ButtonInfo buttonInfo)
    {  
        base.Initialize(buttonInfo);

        itemInfo = (ItemInfo)buttonInfo;
        int index = 0;
        this.name = itemInfo.objectName;

        foreach (Transform child in buttonInfo.parent)
        {
            // Every child name and this name must parse as an int, or int.Parse throws. The button
            // is inserted before the first child whose number is equal or larger, so children 1,
            // 4, 7 and name 5 give index 2.
            if (int.Parse(child.name) >= int.Parse(this.name))
            {
                break;
            }

            index++;
        }

        buttonTransform.SetSiblingIndex(index);

        ShItem item = itemInfo.invItem.item;

        if (item.texture)
        {
            image.texture = item.texture;
        }

        // A count of zero or less leaves the count label as it was.
        if (itemInfo.invItem.count > 0)
        {
            countLabel.text = itemInfo.invItem.count.ToString();
        }

        if (itemInfo.showValue)
        {
            valueLabel.text = "$" + itemInfo.invItem.currentValue.ToString();
        }
    }

    protected override ClActionable GetTargetActionable()
    {
        ItemInfo info = (ItemInfo)buttonInfo;
        // Each call instantiates a fresh ClItem under this button and initializes it with the same
        // item info.
        GameObject itemObj = Instantiate(info.invItem.item.gameObject, transform);
        ClItem clItem = itemObj.GetComponent<ClItem>();
        clItem.InitializeButton(info);
        return clItem;
    }
}
