/*
 * Holds per-stance settings: capsule height and offset, an input value, and flags for whether the
 * stance can be set, is functional, or uses a ragdoll.
 */
using UnityEngine;

public sealed class StanceType {
	public int index;
	public float capsuleHeight;
	public Vector3 offset;
	public float input;
    public bool setable;
    public bool functional;
    public bool ragdoll;

	public StanceType(int index, float capsuleHeight, Vector3 offset, float input, bool setable, bool functional, bool ragdoll){
		this.index = index;
		this.capsuleHeight = capsuleHeight;
		this.offset = offset;
		this.input = input;
        this.setable = setable;
        this.functional = functional;
        this.ragdoll = ragdoll;
	}
}
