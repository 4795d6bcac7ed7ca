/*
 * Inherits all behaviour from ClVehicle without adding or overriding anything.
 */
using UnityEngine;

public class ClTurret : ClVehicle
{
}
