using System;

// Lists an item that can be requested (RequestItemInfo).
public class ClRequestItemButton : ClButton {
    public override void RefreshActions() {
        throw new NotImplementedException();
    }
}
