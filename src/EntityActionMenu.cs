// The action menu of the highlighted entity, or of the own player when nothing is highlighted.
public class EntityActionMenu : ActionMenu {
    public void InitializeEntityActionMenu(ShManager manager, ShEntity entity) {
        FillActions(manager, (entity ? entity : manager.clManager.myPlayer).clEntity);
    }
}
