using UnityEngine;

public class ClConsumable : ClPlaceable
{
    // Sets the actions for the clEntity.
    public override void RefreshActions()
    {
        actions.Add(new Action("Consume", ConsumeTest, ConsumeAction));
        base.RefreshActions();
    }

    // Determines if the consumable clEntity is valid to be consumed.
    public bool ConsumeTest()
    {
        return ButtonTest() && buttonInfo.type == ButtonType.Unequipped;
    }

    // Consumes the consumable clEntity.
    public void ConsumeAction()
    {
        buttonInfo.myPlayer.clPlayer.clManager.SendToServer(Channel.Reliable, MessageTypes.Consume,
            buttonInfo.invItem.item.index);
    }
}
