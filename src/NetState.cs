/*
 * SizedArray pairs a byte buffer with the number of its bytes in use. NetState is a timestamped
 * snapshot of position, rotation and stance, filled from a physical object or copied field by
 * field.
 */
using UnityEngine;

public struct SizedArray {
    public byte[] array;
    public int size;

    public SizedArray(byte[] array, int size){
        this.array = array;
        this.size = size;
    }
}

public struct NetState {
	public float timestamp;
	public Vector3 position;
	public Quaternion rotation;
	public int stance;

    public NetState(float t, ShPhysical physical) {
        this.timestamp = t;
        this.position = physical.GetPosition();
        this.rotation = physical.GetRotation();
		this.stance = physical.GetStanceIndex();
    }

	public void Set (float t, Vector3 p, Quaternion r, int s){
		timestamp = t;
		position = p;
		rotation = r;
		stance = s;

	}

    public void Set(NetState s) {
        timestamp = s.timestamp;
        position = s.position;
        rotation = s.rotation;
        stance = s.stance;
    }
}
