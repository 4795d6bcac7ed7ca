/*
 * Defines a crime whose penalties are derived from jailtime: the fine is ceil(jailtime), the
 * experience penalty is ceil(jailtime × 0.02), and expiration is twice jailtime. Example: a
 * jailtime of 30 gives a fine of 30, a penalty of 1 and an expiration of 60.
 */
using UnityEngine;

[System.Serializable]
public sealed class Crime {
    public byte index;
    public string crimeName;
    public bool witness;
    public float repeatDelay;
    public int fine;
    public int experiencePenalty;
    public int moneyPenalty;
    public float expiration;
    public float jailtime;

    public Crime(byte index, string crimeName, bool witness, float repeatDelay, float jailtime) {
        this.index = index;
        this.crimeName = crimeName;
        this.witness = witness;
        this.repeatDelay = repeatDelay;
        this.jailtime = jailtime;
        this.fine = Mathf.CeilToInt(jailtime);
        this.experiencePenalty = Mathf.CeilToInt(jailtime * 0.02f);
        this.expiration = jailtime * 2;
    }
}
