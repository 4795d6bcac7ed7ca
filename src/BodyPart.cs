/*
 * Pairs a transform with a stored position and rotation kept alongside it.
 */
using UnityEngine;

public class BodyPart{
    public Transform transform;
    public Vector3 storedPosition;
    public Quaternion storedRotation;
}
