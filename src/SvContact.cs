/*
 * Explodes on its first collision while enabled, sending a reliable Relocate message with its pose
 * first. It never sends periodic position updates.
 */
using UnityEngine;
using System.Collections;

public class SvContact : SvExplosion
{
    protected void OnCollisionEnter(Collision collision)
    {
        if (isActiveAndEnabled)
        {
            Send(SendTo.LocalOthers, Channel.Reliable, ClPacket.Relocate, physical.ID, physical.GetPosition(), physical.GetRotation());
            physical.Destroy();
        }
    }

    protected override IEnumerator SendUpdatesToPlayers()
    {
        yield break;
    }
}
