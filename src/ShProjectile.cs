/*
 * On the server, each throw spawns the thrown entity two units ahead of the player, capped at 20
 * tracked throws per player. Clients hide the held model when the throwable is its own ammo. The
 * simulating side then removes one ammo without dispatch. After one second it re-equips the
 * throwable if ammo remains, or switches to hands.
 */
using System.Collections;
using UnityEngine;

public class ShProjectile : ShUsable {
    public GameObject thrownEntity;

    public override bool CanUse () {
        if (!base.CanUse())
            return false;
        return player.HaveAmmo(this);
    }

    public override bool HitCheck (ref RaycastHit hit) {
        // Always succeeds, so every burst step completes a throw.
        return true;
    }

    protected override void HitComplete(RaycastHit hit) {
        if (manager.isServer) {
            if (player.svPlayer.thrown.Count < 20) {
                ShThrown thrown = manager.svManager.AddNewEntity(thrownEntity, player.GetPlace(), player.GetOrigin() + player.GetRotationT().forward*2, player.originT.rotation) as ShThrown;
                thrown.svThrown.thrower = player;
                player.svPlayer.thrown.Add(thrown);
            }
            else
                player.svPlayer.Send(SendTo.Self, Channel.Unsequenced, ClPacket.GameMessage, "Throwable limit reached, reconnect to reset");
        }
        else if (ammoItem.index == index && renderers != null) {
            foreach (Renderer ren in renderers)
                ren.enabled = false;
        }

        if (player.IsSimulated()) {
            RemoveAmmo(false);
            StartCoroutine(ResetWeapon());
        }
    }

    IEnumerator ResetWeapon () {
        yield return new WaitForSeconds(1);
        if (player.HaveAmmo(this)) {
            if (manager.isServer)
                player.svPlayer.SvSetEquipable(index);
            else
                player.clPlayer.ClSetEquipable(index);
        }
        else if (manager.isServer)
            player.svPlayer.SvSetEquipable(manager.hands.index);
        else
            player.clPlayer.ClSetEquipable(manager.hands.index);
    }
}
