/*
 * Shared base for carried items, holding name, weight, legality, license, icon and sort order.
 * InitializeOnPlayer strips colliders and keeps only the server or the client half of the entity,
 * depending on where it runs. On clients it hides renderers for players who aren't visible.
 * GetValue lowers the price as count grows.
 */
using UnityEngine;
using System;

public abstract class ShItem : ShEntity {
	public ClItem clItem;
	public string itemName;
	public bool needItem, illegal;
	public ShItem license;
	public float weight;
	public Texture2D texture;
	public int sortIndex;

	[NonSerialized]
	public ShPlayer player;

	public virtual string GetTooltip () {
		return itemName + '\n' + weight + "kg";
	}

	public override ShItem GetCollectedItem () {
		return this;
	}

	public override void DestroyExtras () {
		foreach (Transform t in GetPositionT())
			Destroy(t.gameObject);
		base.DestroyExtras();
	}

	public virtual void InitializeOnPlayer (ShPlayer player) {
		this.player = player;
		manager = player.manager;

		foreach (Collider col in GetComponents<Collider>())
			Destroy(col);

		renderers = GetComponentsInChildren<Renderer>();

		if (manager.isServer) {
			svEntity.svManager = manager.svManager;
			DestroyExtras();
			Destroy(clEntity);
			clEntity = null;
			svEntity.enabled = true;
		}
		else {
			if (!player.IsVisible()) {
				foreach (Renderer ren in renderers)
					ren.enabled = false;
			}
			clEntity.clManager = manager.clManager;
			if (player.clPlayer.isMain && player.clPlayer.IsFirstPerson())
				clItem.SetLayer(LayerIndex.firstPersonLayer);
			Destroy(svEntity);
			svEntity = null;
			clEntity.enabled = true;
		}
		enabled = true;
	}

	public int GetValue (int count, bool markup) {
		float val = markup ? value * 1.5f : value;
		// Divides by (count+1)^0.1. For example, value 100 with markup gives 150, and count 9
		// gives 150/10^0.1 ≈ 119.15, rounded up to 120.
		return Mathf.CeilToInt(val / Mathf.Pow(count + 1, 0.1f));
	}
}
