/*
 * These are plain static fields, not constants, so each one reads zero until it is assigned.
 */
using UnityEngine;

public static class Channel{
	public static int Reliable;
	public static int Unsequenced;
	public static int Unreliable;
	public static int Fragmented;
}
