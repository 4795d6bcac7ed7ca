// The action menu of the highlighted entity, followed by the player's own actions.
public class EntityActionMenu : ActionMenu {
    public void InitializeEntityActionMenu(ShManager manager, ShEntity entity) {
        if (entity) FillActions(manager, entity.clEntity);
        FillActions(manager, manager.clManager.myPlayer.clEntity);
    }
}
