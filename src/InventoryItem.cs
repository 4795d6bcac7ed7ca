/*
 * Pairs an item with a count. currentValue is NonSerialized, so Unity serialization drops it and
 * leaves it at zero.
 */
using UnityEngine;

[System.Serializable]
public sealed class InventoryItem{
	public ShItem item;
	public int count;
    [System.NonSerialized]
    public int currentValue;

    public InventoryItem(ShItem item, int count = 0, int currentValue = 0){
		this.item = item;
        this.count = count;
        this.currentValue = currentValue;
	}
}
