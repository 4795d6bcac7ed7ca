/*
 * Serializable grouping of a weapon prefab, a transform and a particle system.
 */
using UnityEngine;

[System.Serializable]
public class Weapon{
    public GameObject weaponPrefab;
    public Transform transform;
    public ParticleSystem particles;
}
