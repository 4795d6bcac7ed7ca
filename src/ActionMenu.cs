using UnityEngine;

// A menu of the actions offered by an actionable.
public abstract class ActionMenu : MonoBehaviour {
}
