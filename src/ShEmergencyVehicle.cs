/*
 * Holds the siren flag used by the emergency vehicle components and clears it on every completed
 * spawn, so a respawned vehicle starts silent.
 */
using UnityEngine;

public class ShEmergencyVehicle : ShVehicle
{
    public ClEmergencyVehicle clEmergencyVehicle;
    public SvEmergencyVehicle svEmergencyVehicle;
    [System.NonSerialized] //Server to Client
    public bool siren;

    public override void Spawn(Vector3 position, Quaternion rotation, Transform placeT)
    {
        base.Spawn(position, rotation, placeT);
        if (!isActiveAndEnabled) { return; } //Skipped

        siren = false;
    }
}
