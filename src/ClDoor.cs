/*
 * Applies the door's scale, read after the base entity data, to its position transform.
 */
using UnityEngine;
using UnityEngine.Networking;

public abstract class ClDoor : ClEntity
{
    public override void ClEntityData(NetworkReader reader)
    {
        base.ClEntityData(reader);

        entity.GetPositionT().localScale = reader.ReadVector3();
    }
}
