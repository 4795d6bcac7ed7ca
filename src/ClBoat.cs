/*
 * Boat client with no behaviour beyond the transport base.
 */
using UnityEngine;

public class ClBoat : ClTransport {


}
