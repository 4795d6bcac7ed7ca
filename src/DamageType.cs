/*
 * Serializable pairing of a damage kind with a fall chance value.
 */
using UnityEngine;

[System.Serializable]
public sealed class DamageType {
	public DamageIndex index;
	public float fallChance;
}
