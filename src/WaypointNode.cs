using UnityEngine;

// A node of the walking or driving waypoint graph.
public class WaypointNode : MonoBehaviour {
    public WaypointNode[] neighbors;

    public Transform t { get { return transform; } }
}
