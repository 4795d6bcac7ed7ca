using UnityEngine;

// A breakable scene prop that is not a networked entity.
public class Destructible : MonoBehaviour {
    public void Initialize(ShManager manager) {
    }
}
