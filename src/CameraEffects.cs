using UnityEngine;

// The camera effect components that one player effect switches on.
[System.Serializable]
public class CameraEffects {
    public Behaviour[] behaviors;
}
