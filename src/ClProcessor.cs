using UnityEngine;
using Barebones.MasterServer;

public class ClProcessor : ClFurniture {

    public override void RefreshActions () {
        base.RefreshActions();
        actions.Add(new Action("Process Drugs", ProcessTest, ProcessAction));
    }

    protected bool ProcessTest () {
        return entity.isWorldEntity;
    }

    protected void ProcessAction () {
        clManager.SendToServer(Channel.Reliable, MsgType.proceesDrugs, (byte)0, entity.ID);
    }
}
