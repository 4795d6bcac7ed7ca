/*
 * Serializable record of one player's persistent state: identity, placement, job, progress, items,
 * money and apartment. Item-like collections are kept as raw byte arrays.
 */
using UnityEngine;

[System.Serializable]
public sealed class PlayerData {
	public string username;
	public int passhash;
	public int skinEntityIndex;
    public Vector3 position;
    public Quaternion rotation;
    public byte placeIndex;
	public byte jobIndex;
	public int rank;
	public int experience;
    public float jailTimeLeft;
    public byte[] myItems;
	public byte[] wearables;
    public byte[] offenses;
	public int equipableIndex;
    public int bankBalance;
    public float health;
	public float[] stats;
    public bool ownedApartment;
    public byte[] apartmentEntities;
}
