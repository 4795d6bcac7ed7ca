/*
 * Stance numbers as ints, matching the int type of NetState.stance and StanceType.index.
 */
using UnityEngine;

public static class StanceIndex {
	public const int Stand = 0;
	public const int Crouch = 1;
	public const int Sit = 2;
	public const int KnockedDown = 3;
    public const int Recovering = 4;
    public const int KnockedOut = 5;
}
