/*
 * Byte movement modes. Count equals the number of modes above it.
 */
using UnityEngine;

internal static class MoveMode{
	public const byte Normal = 0;
	public const byte Slow = 1;
	public const byte Fast = 2;
	public const byte Count = 3;
}
