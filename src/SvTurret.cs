/*
 * Inherits all of SvVehicle's AI driving without changes.
 */
using UnityEngine;

public class SvTurret : SvVehicle
{
}
