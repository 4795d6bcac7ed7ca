/*
 * Where an entity is placed and faces when it appears, plus the waypoint it heads for next.
 */
using UnityEngine;

public sealed class Spawn
{
    public Vector3 position;
    public Quaternion rotation;
    public WaypointNode nextWaypoint;

    public Spawn(Vector3 position, Quaternion rotation, WaypointNode nextWaypoint)
    {
        this.position = position;
        this.rotation = rotation;
        this.nextWaypoint = nextWaypoint;
    }
}
