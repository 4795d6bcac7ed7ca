/*
 * Integer states for a light: red, yellow and green.
 */
using UnityEngine;

public static class LightColor {
	public const int Red = 0;
	public const int Yellow = 1;
	public const int Green = 2;
}
