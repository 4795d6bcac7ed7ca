/*
 * Serializable wrapper holding one array of inventory items.
 */
using UnityEngine;

[System.Serializable]
public sealed class RankItems{
	public InventoryItem[] items;
}
