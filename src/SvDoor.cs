/*
 * Base for doors, holding a key item and the paired door. It writes the door's local scale into
 * index 4 of a five-slot initialization array after the base call, which ClDoor reads back.
 */
using UnityEngine;

public abstract class SvDoor : SvEntity
{
    public ShItem key;

    public ShDoor other;

    public override void InitializeParameters(ref object[] initializeArgs, bool isPlayer)
    {
        if (initializeArgs == null)
        {
            initializeArgs = new object[5];
        }

        base.InitializeParameters(ref initializeArgs, isPlayer);

        initializeArgs[4] = entity.GetPositionT().localScale;
    }
}
