/*
 * Each frame the engine runs, turns every configured transform about its own axis by an amount
 * that grows with engine RPM, then runs the shared transport engine effects.
 */
using UnityEngine;

[System.Serializable]
public sealed class Rotatable {
    public Transform transform;
    public Vector3 axis;
}

public abstract class ClAircraft : ClTransport {

    [SerializeField]
    Rotatable[] rotateables;

    public override void MoveOn() {

        foreach (Rotatable rotatable in rotateables) {
            // Each call adds currentRPM × 20 degrees, so RPM 1.5 gives 30 degrees per frame.
            rotatable.transform.localRotation = rotatable.transform.localRotation * 
                Quaternion.AngleAxis(currentRPM * 20.0f, rotatable.axis);
        }

        base.MoveOn();
    }
}
