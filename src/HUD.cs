using System;
using UnityEngine;

// The local player's heads-up display.
public class HUD : MonoBehaviour {
    public void Initialize(ShPlayer player) {
        throw new NotImplementedException();
    }

    public void UpdateStat(int stat, float value) {
        throw new NotImplementedException();
    }

    public void ScaleCrosshairs(float factor) {
        throw new NotImplementedException();
    }

    public void UpdateHUDAmmo() {
        throw new NotImplementedException();
    }

    public void Reset() {
        throw new NotImplementedException();
    }
}
