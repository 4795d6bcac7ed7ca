using System;

// The action menu of the highlighted entity.
public class EntityActionMenu : ActionMenu {
    public void InitializeEntityActionMenu(ShManager manager, ShEntity entity) {
        throw new NotImplementedException();
    }
}
