/*
 * Draws the HUD of the player given to Initialize, which must run before the first Update because
 * Update reads that player. The clock redraws every frame, while stats, ammo and crosshair change
 * only when callers push new values.
 */
using UnityEngine;
using UnityEngine.UI;

// The local player's heads-up display: stats, ammo, crosshair and the world clock.
public class HUD : MonoBehaviour {
    [SerializeField]
    Text[] statTexts;
    [SerializeField]
    Text ammoText;
    [SerializeField]
    RectTransform crosshair;
    [SerializeField]
    Text clockText;

    ShPlayer player;

    public void Initialize(ShPlayer player) {
        this.player = player;
        Reset();
        UpdateHUDAmmo();
    }

    void Update() {
        // Mod wraps the time into a day of 1440 minutes: 1505 gives 65, drawn as hour 1 and minute
        // 5.
        int minutes = (int)ShManager.Mod(player.manager.time, 60 * 24);
        clockText.text = string.Format(ClManager.timeFormat, minutes / 60, minutes % 60);
    }

    public void UpdateStat(int stat, float value) {
        statTexts[stat].text = value.ToString("0.##");
    }

    public void ScaleCrosshairs(float factor) {
        crosshair.localScale = new Vector3(factor, factor, 1);
    }

    public void UpdateHUDAmmo() {
        ammoText.text = player.curEquipable.GetAmmoString();
    }

    public void Reset() {
        crosshair.gameObject.SetActive(player.clPlayer.IsFirstPerson());
        crosshair.localScale = Vector3.one;
    }
}
