using UnityEngine;

// The action menu of a list button, placed at the given location.
public class ButtonActionMenu : ActionMenu {
    public void InitializeButtonActionMenu(ShManager manager, ClActionable target, Vector2 location) {
        transform.localPosition = location;
        FillActions(manager, target);
    }
}
