/*
 * Base for items that act on whatever the holder's view ray hits. HitCheck raycasts along originT
 * up to range. HitComplete either sends the hit to the server from the main client or applies
 * HitEffect directly for serverside players. Use restarts flashParticles on clients, and
 * subclasses narrow HitCheck and supply HitEffect.
 */
using UnityEngine;
using UnityEngine.Networking;

public abstract class ShHitscan : ShUsable
{
    [SerializeField] protected ParticleSystem flashParticles;
    public float range = 128f;
    [SerializeField] protected DamageIndex damageIndex;

    public abstract void HitEffect(ShEntity hitTarget, ShPlayer source, Collider collider);

    // Determines if the item creates a hit.
    public override bool HitCheck(ref RaycastHit hit)
    {
        // The main client's ray uses the full hitscan mask, while other players use the self mask.
        int mask = player.IsClientMain() ? MaskIndex.allHitscanMask : MaskIndex.selfHitscanMask;
        if (Physics.Raycast(player.originT.position, player.originT.forward, out hit, range, mask))
        {
            ShEntity shEntity = hit.collider.GetComponentInParent<ShEntity>();
            // Any hit counts except the holder's own body; a collider with no ShEntity above it
            // also counts.
            return shEntity != player;
        }
        return false;
    }

    // Activates on a successful hit with an item.
    protected override void HitComplete(RaycastHit hit)
    {
        ShEntity hitTarget = hit.collider.GetComponentInParent<ShEntity>();
        if (manager.isClient)
        {
            if (player.clPlayer.isMain)
            {
                // The main client reports aim rotation, target ID, burst position and timestamp
                // for the server to check; other clients do nothing.
                manager.clManager.SendToServer(Channel.Reliable, MessageTypes.CheckHit, player.originT.rotation,
                    hitTarget.ID, currentBurst, NetworkTransport.GetNetworkTimestamp());
            }
        }
        else if (player.svPlayer.IsServerside())
        {
            HitEffect(hitTarget, player, hit.collider);
        }
    }

    // Activates when item is used.
    public override void Use()
    {
        base.Use();
        if (manager.isClient && flashParticles)
        {
            // An effect that is still playing is reset to its start, so each use replays it from
            // the beginning.
            if (flashParticles.time < flashParticles.main.duration)
            {
                flashParticles.Simulate(0f);
            }
            flashParticles.Play();
        }
    }
}
