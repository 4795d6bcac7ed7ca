/*
 * Shared base for shared-side aircraft, adding nothing itself.
 */
using UnityEngine;

public abstract class ShAircraft : ShTransport {

}
