/*
 * Server-side airplane with no additions to the aircraft base.
 */
using UnityEngine;

public class SvAirplane : SvAircraft {


}
