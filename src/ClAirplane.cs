/*
 * Airplane client with no behaviour beyond the aircraft base.
 */
using UnityEngine;

public class ClAirplane : ClAircraft {

}
