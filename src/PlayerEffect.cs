/*
 * Effect with a serialized maxTime. The active and expire fields exist only at runtime and are not
 * serialized.
 */
using UnityEngine;

[System.Serializable]
public class PlayerEffect {
    public float maxTime;
    [System.NonSerialized]
    public bool active;
    [System.NonSerialized]
    public float expire;

    public PlayerEffect(float maxTime) {
        this.maxTime = maxTime;
    }
}
