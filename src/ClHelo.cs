/*
 * Helicopter client with no behaviour beyond the aircraft base.
 */
using UnityEngine;

public class ClHelo : ClAircraft {

}
