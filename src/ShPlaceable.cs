/*
 * Places an entity from the hand. A 10-unit forward raycast from the player's origin finds the
 * spot, and a box sized from the placed entity's BoxCollider checks for room. HitCheck stores the
 * hit for HitComplete. On the server, HitComplete spawns the entity facing the player and uses up
 * one ammo item.
 */
using UnityEngine;
using System;

public class ShPlaceable : ShUsable {
	public ClPlaceable clPlaceable;

	[NonSerialized]
	public RaycastHit hitPoint;

	public GameObject placeableEntity;
	[SerializeField] protected bool showInHand;

	protected Vector3 colliderCenter, colliderExtents;

	public bool UpdateHitPoint () {
		return Physics.Raycast(player.originT.position, player.originT.forward, out hitPoint, 10, MaskIndex.defaultMask);
	}

	public virtual bool CanPlace () {
		UpdateHitPoint();
		// The box sits at the hit point plus the collider center, mirrored in x and z to match the
		// rotation that faces back toward the player. Placement also fails on surfaces whose
		// normal has y ≤ -0.1.
		return !Physics.CheckBox(hitPoint.point + player.GetPositionT().TransformVector(-colliderCenter.x, colliderCenter.y, -colliderCenter.z), colliderExtents, Quaternion.LookRotation(-player.GetPositionT().forward), MaskIndex.defaultMask) && hitPoint.normal.y > -0.1f;
	}

	public override void InitializeOnPlayer (ShPlayer player) {
		if (!placeableEntity)
			placeableEntity = player.manager.GetEntity(index).gameObject;
		BoxCollider col = placeableEntity.GetComponent<BoxCollider>();
		colliderCenter = col.center;
		colliderExtents = col.size * 0.45f;

		base.InitializeOnPlayer(player);

		if (manager.isClient) {
			if (!showInHand && renderers != null) {
				foreach (Renderer ren in renderers)
					Destroy(ren);
				renderers = null;
			}
			if (player.clPlayer.isMain)
				StartCoroutine(clPlaceable.UpdateBlueprint());
		}
	}

	public override bool HitCheck (ref RaycastHit hit) {
		bool valid = UpdateHitPoint() && CanPlace();
		hit = hitPoint;
		if (player.IsClientMain() && !valid)
			manager.clManager.ShowGameMessage("Not a suitable area");
		return valid;
	}

	protected bool ValidPlacement () {
		// Server only. Placement outside the player's own apartment always passes; inside, it
		// passes only below the apartment limit.
		return manager.isServer && (!player.InOwnApartment() || player.ApartmentCount() < manager.apartmentLimit);
	}

	protected override void HitComplete (RaycastHit hit) {
		if (ValidPlacement()) {
			manager.svManager.AddNewEntity(placeableEntity, player.GetPlace(), hit.point, Quaternion.LookRotation(-player.GetPositionT().forward));
			RemoveAmmo(true);
		}
	}
}
