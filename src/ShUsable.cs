/*
 * Base for equipables used in bursts with a cooldown. CanUse blocks until the delay passes, and
 * also while switching or moving fast. Non-automatic items on the main client also need a fresh
 * Fire key press. Use runs HitCheck and HitComplete per burst step, then plays the sound and, if
 * enabled, the fire animation on clients.
 */
using UnityEngine;
using System;

public abstract class ShUsable : ShEquipable {
    [SerializeField] protected float useDelay = 1;
    [NonSerialized] public byte currentBurst;

	public byte burstSize = 1;
    [SerializeField] protected bool automatic, fireAnimation = true;

    protected float nextUsableTime;

    [SerializeField] protected AudioSource useSound;

    public override void Use () {
        nextUsableTime = Time.time + useDelay;
        RaycastHit hit = new RaycastHit();
        currentBurst = 0;
        // With burstSize 3, HitCheck runs three times, each reusing the same hit variable.
        // HitComplete follows only the checks that pass.
        while (currentBurst < burstSize) {
            if (HitCheck(ref hit))
                HitComplete(hit);
            currentBurst++;
        }
        if (manager.isClient) {
            useSound.Play();
            if (fireAnimation)
                player.clPlayer.animator.SetTrigger("fire");
        }
    }

    public override bool CanUse () {
        if (Time.time <= nextUsableTime || player.switching || player.mode == MoveMode.Fast)
            return false;
        
        if (!automatic)
            return manager.isServer || !player.clPlayer.isMain || manager.clManager.GetKeyDown(Key.Fire);

        return true;
    }

    protected abstract void HitComplete(RaycastHit hit);
    public abstract bool HitCheck (ref RaycastHit hit);

    protected void RemoveAmmo (bool dispatch) {
        if (ammoItem)
            player.TransferItem(DeltaInv.RemoveFromMe, ammoItem.index, 1, dispatch);
    }

    public override void UpdateInfo (int delta) {
        if (manager.isClient)
            manager.clManager.HUD.UpdateHUDAmmo();
    }
}
