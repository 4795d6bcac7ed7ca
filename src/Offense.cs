/*
 * Holds one offense by crime index, stamped with Time.time when it is built; AdjustedExpiration
 * reads that crime's expiration through the manager and can shorten it.
 */
using UnityEngine;

// One crime on a player's record: the crime, its witness, and when it was committed.
public class Offense {
    public enum WitnessType { None, Killed }

    ShManager manager;
    public byte crimeIndex;
    public ShPlayer witness;
    /// <summary>
    /// The constructor does not set this, so it starts as None until assigned.
    /// </summary>
    public WitnessType witnessType;
    public bool disguised;
    public float commitTime;

    public Offense(ShManager manager, byte crimeIndex, ShPlayer witness, bool disguised) {
        this.manager = manager;
        this.crimeIndex = crimeIndex;
        this.witness = witness;
        this.disguised = disguised;
        commitTime = Time.time;
    }

    public Crime GetCrime() {
        return manager.GetCrime(crimeIndex);
    }

    public float AdjustedExpiration() {
        float expiration = GetCrime().expiration;
        if (disguised) expiration *= 0.5f;
        // Both halvings stack: a disguised offense whose witness was killed turns an expiration of
        // 60 into 15.
        if (witnessType == WitnessType.Killed) expiration *= 0.5f;
        return expiration;
    }
}
