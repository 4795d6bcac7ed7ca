/*
 * Seat numbers, where seat zero is the driver's seat.
 */
using UnityEngine;

public static class Seat {
	public const byte Driver = 0;
}
