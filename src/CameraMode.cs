/*
 * The three camera modes: first person, third person and static.
 */
using UnityEngine;

public enum CameraMode {
	FirstPerson, ThirdPerson, Static
}
