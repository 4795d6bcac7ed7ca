using System;

// Lists a player's request for an item (RequestInfo).
public class ClRequestButton : ClButton {
    public override void RefreshActions() {
        throw new NotImplementedException();
    }
}
