/*
 * Server-side helicopter with no additions to the aircraft base.
 */
using UnityEngine;

public class SvHelo : SvAircraft {


}
