/*
 * Wearable items add armor to the tooltip and trigger an armor recalculation when put on. On
 * clients, a skinned mesh is bound to the player's actor. In first person, the main player's face
 * and hands items cast shadows only, and the main player's mesh keeps updating offscreen. The
 * first child of the position transform is then destroyed, and the main client refreshes its
 * inventory menu.
 */
using UnityEngine;

public class ShWearable : ShItem {
	public SkinnedMeshRenderer skinnedMesh;
	public WearableType type;
	public float protection;

	public override void DestroyExtras() {
		Animator anim;
		if (anim = GetComponent<Animator>())
			Destroy(anim);
		base.DestroyExtras();
	}

	public override string GetTooltip () {
		if (protection > 0)
			return base.GetTooltip() + "\nArmor: " + protection;
		else
			return base.GetTooltip();
	}

	public override void InitializeOnPlayer(ShPlayer player) {
		base.InitializeOnPlayer(player);
		player.RecalculateArmor();

		if (skinnedMesh) {
			if (manager.isClient) {
				player.clPlayer.AssignToActor(skinnedMesh);
				if (player.clPlayer.isMain) {
					if (player.clPlayer.IsFirstPerson()) { 
						if (type == WearableType.Face || type == WearableType.Hands) //hide things that would be too close to the first person camera
							skinnedMesh.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.ShadowsOnly;
					}
					skinnedMesh.updateWhenOffscreen = true;
				}
			}
			Destroy(GetPositionT().GetChild(0).gameObject);
		}
		if (player.IsClientMain())
			manager.clManager.RefreshListMenu<InventoryMenu>();
	}
}
