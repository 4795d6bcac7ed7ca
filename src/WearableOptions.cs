/*
 * Serializable wrapper holding one array of wearable choices.
 */
using UnityEngine;

[System.Serializable]
public class WearableOptions{
	public ShWearable[] options;
}
