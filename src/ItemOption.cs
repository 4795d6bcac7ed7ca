/*
 * Serializable entry pairing an item with a chance and a count range.
 */
using UnityEngine;

[System.Serializable]
public class ItemOption{
	public ShItem option;
	public float chance;
	public int minCount;
	public int maxCount;
}
