/*
 * Adds a processing action to the furniture menu, offered only for world entities, which asks the
 * server to start a Process progress action on this entity.
 */
using UnityEngine;

public class ClProcessor : ClFurniture {

    public override void RefreshActions () {
        base.RefreshActions();
        actions.Add(new Action("Process Drugs", ProcessTest, ProcessAction));
    }

    protected bool ProcessTest () {
        return entity.isWorldEntity;
    }

    protected void ProcessAction () {
        clManager.SendToServer(Channel.Reliable, MessageTypes.ProgressAction, ProgressIndex.Process, entity.ID);
    }
}
