/*
 * Implements a clip-fed gun on top of the weapon hitscan. Each shot takes its spread from the
 * manager's randomVector table, at an index derived from the clip and burst counters. recoilFactor
 * widens that spread before the raycast. Use consumes ammo, adds recoil and kicks the view upward,
 * while HandleRecoil decays recoilFactor back to 1 each physics step. currentClip is bounded by
 * clipSize and by inventory ammo and is refilled by ReloadCoroutine after a delay; while reloading
 * is set, CanUse and CanReload both fail.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ShGun : ShWeapon
{
    /// <summary>
    /// Spread scale: larger values widen the shot cone.
    /// </summary>
    [SerializeField] protected float accuracy;
    /// <summary>
    /// Added to recoilFactor on each shot; it also scales the upward view kick.
    /// </summary>
    [SerializeField] protected float recoil;
    public int clipSize;
    /// <summary>
    /// Rounds loaded; these are counted within the player's ammo, not in addition to it.
    /// </summary>
    [System.NonSerialized] public int currentClip;
    [System.NonSerialized] public bool reloading;
    /// <summary>
    /// Spread multiplier that is 1 at rest and decays back to 1 in HandleRecoil.
    /// </summary>
    [System.NonSerialized] public float recoilFactor = 1f;
    [SerializeField] protected AudioSource clickSound;
    [SerializeField] protected AudioSource reloadSound;

    // Initializes a shEquipable on the player.
    public override void InitializeOnPlayer(ShPlayer player)
    {
        base.InitializeOnPlayer(player);
        // Simulated players track ammo and recoil, while other players just show a full clip.
        if (player.IsSimulated())
        {
            StartCoroutine(HandleRecoil());
            currentClip = Mathf.Min(clipSize, player.MyItemCount(ammoItem.index));
        }
        else
        {
            currentClip = clipSize;
        }
    }

    // Retrieves the item quantity from the inventory to be displayed in the HUD.
    public override string GetAmmoString()
    {
        // The reserve excludes loaded rounds, so 30 held with 12 loaded shows "12/18".
        return currentClip.ToString() + "/" + (player.AmmoCount(this) - currentClip).ToString();
    }

    // Determines the direction of fire.
    protected Vector3 ShootVector()
    {
        // Each clip and burst position maps to its own table entry; clip 10, burst size 3 and
        // currentBurst 0 give index 29.
        int index = (currentClip * burstSize) - currentBurst - 1;
        Vector3 random = manager.randomVector[index];
        // random.x sets the size of the offset and random.y its direction around a circle, both in
        // local space before TransformDirection.
        float angle = random.x * accuracy * recoilFactor;
        float angle2 = random.y * 2f * Mathf.PI;
        Vector3 direction = (angle * Mathf.Cos(angle2) * Vector3.right) +
            (angle * Mathf.Sin(angle2) * Vector3.up) + Vector3.forward;
        return player.originT.TransformDirection(direction);
    }

    // Determines if the item will create a hit.
    public override bool HitCheck(ref RaycastHit hit)
    {
        // Rejects an empty clip and out-of-range burst positions before ShootVector indexes the
        // table.
        if (currentClip <= 0 || currentBurst < 0 || currentBurst >= burstSize)
        {
            return false;
        }
        Vector3 direction = ShootVector();
        int mask = player.IsClientMain() ? MaskIndex.allHitscanMask : MaskIndex.selfHitscanMask;
        if (Physics.Raycast(player.originT.position, direction, out hit, range, mask))
        {
            ShMovable shMovable = hit.collider.GetComponentInParent<ShMovable>();
            if (manager.isClient)
            {
                manager.clManager.trailBuffer.Execute(GetPosition(), hit.point);
            }
            // A hit on another movable counts only if the struck collider is one of that movable's
            // own colliders.
            if (shMovable && shMovable != player)
            {
                bool hitTarget = shMovable.colliders.Contains(hit.collider);
                if (manager.isClient)
                {
                    shMovable.clMovable.PlayHitEffect(hit, hitTarget);
                }
                return hitTarget;
            }
            else if (manager.isClient && hit.transform.gameObject.layer == LayerIndex.defaultLayer)
            {
                manager.clManager.debrisBuffer.Execute(hit, player.GetParent());
            }
        }
        else if (manager.isClient)
        {
            // A miss still draws a trail out to full range.
            manager.clManager.trailBuffer.Execute(GetPosition(), GetPosition() + (direction * range));
        }
        return false;
    }

    // Activates when item is used.
    public override void Use()
    {
        base.Use();
        if (manager.isServer)
        {
            List<ShPlayer> players = player.svPlayer.GetLocalInRange<ShPlayer>(20f);
            foreach (ShPlayer localPlayer in players)
            {
                // Serverside players within 20 units who are following waypoints, other than law
                // enforcement, flee from the gunfire.
                if (localPlayer.svPlayer.IsServerside() && localPlayer.svPlayer.currentState.index == StateIndex.Waypoint &&
                    localPlayer.job.info.groupIndex != GroupIndex.LawEnforcement)
                {
                    localPlayer.svPlayer.SetState(StateIndex.Flee);
                }
            }
        }
        if (player.IsSimulated())
        {
            RemoveAmmo(false);
            recoilFactor += recoil;
            // The kick is 10 times recoil, capped one degree short of straight up, so recoil 0.5
            // gives 5 degrees unless less room remains.
            float angle = Mathf.Min(10f * recoil, Vector3.Angle(player.GetRotationT().forward,
                player.GetPositionT().up) - 1f);
            player.GetRotationT().Rotate(Vector3.right, -angle);
        }
    }

    // Reduces the gun's recoil.
    private IEnumerator HandleRecoil()
    {
        while (!player.IsDead())
        {
            if (recoilFactor > 1f)
            {
                if (manager.isClient)
                {
                    manager.clManager.HUD.ScaleCrosshairs(recoilFactor);
                }
                // Falls by 1 per second, so 1.5 returns to 1 in about half a second; any
                // undershoot is snapped back to 1 on the next step.
                recoilFactor -= Time.fixedDeltaTime;
            }
            else if (recoilFactor < 1f)
            {
                recoilFactor = 1f;
                if (manager.isClient)
                {
                    manager.clManager.HUD.ScaleCrosshairs(recoilFactor);
                }
            }
            yield return new WaitForFixedUpdate();
        }
    }

    // Updates the gun quantity based in inventory change.
    public override void UpdateInfo(int delta)
    {
        // Inventory changes move the clip, which stays between 0 and clipSize.
        currentClip = Mathf.Clamp(currentClip + delta, 0, clipSize);
        base.UpdateInfo(delta);
    }

    // Checks if the gun is reloadable.
    public bool CanReload()
    {
        return !reloading && currentClip < clipSize && player.HaveAmmo(this);
    }

    // Begins the reload sequence.
    public void ReloadStart()
    {
        StartCoroutine(ReloadCoroutine());
    }

    // Called when this shEquipable is enabled.
    protected void OnEnable()
    {
        // Clears a flag that a reload cut short before the component was disabled would leave set,
        // which would otherwise block CanUse.
        reloading = false;
    }

    // Handles the gun reload.
    private IEnumerator ReloadCoroutine()
    {
        reloading = true;
        if (manager.isClient)
        {
            player.clPlayer.animator.SetTrigger("reload");
            reloadSound.Play();
        }
        // The reload takes twice the switch time and ends early if the player cannot move; the
        // clip still refills either way.
        float endTime = Time.time + (player.switchTime * 2f);
        while (Time.time < endTime && player.CanMove())
        {
            yield return new WaitForFixedUpdate();
        }
        reloading = false;
        if (player.IsSimulated())
        {
            // Adds the smaller of spare rounds and clip room: with clipSize 12, clip 4 and 6 held,
            // spare is 2 and room is 8, so the clip becomes 6.
            int diff = Mathf.Clamp(player.MyItemCount(ammoItem.index) - currentClip, 0, clipSize);
            int rdiff = clipSize - currentClip;
            int min = Mathf.Min(diff, rdiff);
            currentClip += min;
        }
        if (player.IsClientMain())
        {
            manager.clManager.HUD.UpdateHUDAmmo();
        }
    }

    // Determines if the gun can be used.
    public override bool CanUse()
    {
        if (!base.CanUse())
        {
            return false;
        }
        if (player.IsSimulated() && currentClip <= 0)
        {
            // An empty clip delays the next attempt by half a second and plays a click for the
            // local player.
            nextUsableTime = Time.time + 0.5f;
            if (player.IsClientMain())
            {
                clickSound.Play();
            }
            return false;
        }
        return !reloading;
    }
}
