/*
 * Edits mouse sensitivity, master volume and five camera effects, and lists the screen resolutions
 * as buttons. Initialize copies the current values into the input fields and toggles. Confirm
 * reads them back, applies them, stores them in PlayerPrefs, saves, and closes the menu. Each
 * resolution gets two buttons that differ only in the last flag passed to ResolutionInfo.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class SettingsMenu : ListMenu {
	[SerializeField]
	InputField hSensitivityField;
	
	[SerializeField]
	InputField vSensitivityField;
	
	[SerializeField]
	InputField volumeField;

	[SerializeField]
	Toggle fogToggle;

	[SerializeField]
	Toggle occlusionToggle;

	[SerializeField]
	Toggle bloomToggle;

	[SerializeField]
	Toggle sunShaftsToggle;

	[SerializeField]
	Toggle colorToggle;

	public override void Initialize(ShManager manager, object[] args) {
		base.Initialize(manager, args);
		
		hSensitivityField.text = manager.hSensitivity.ToString();
		vSensitivityField.text = manager.vSensitivity.ToString();
		volumeField.text = AudioListener.volume.ToString();

		fogToggle.isOn = manager.mainCamera.fogComponent.enabled;
		occlusionToggle.isOn = manager.mainCamera.occlusionComponent.enabled;
		bloomToggle.isOn = manager.mainCamera.bloomComponent.enabled;
		sunShaftsToggle.isOn = manager.mainCamera.sunShaftsComponent.enabled;
		colorToggle.isOn = manager.mainCamera.colorComponent.enabled;
	}
	
	public override void FillButtons(object[] args) {
		foreach (Resolution resolution in Screen.resolutions) {
			// Two buttons per resolution, so three supported resolutions give six buttons.
			CreateButton(new ResolutionInfo(manager, contentPanel, resolution.width, resolution.height, resolution.refreshRate, true));
			CreateButton(new ResolutionInfo(manager, contentPanel, resolution.width, resolution.height, resolution.refreshRate, false));
		}
	}

	/// <summary>
	/// Yielding null puts off Refill until the next frame.
	/// </summary>
	public IEnumerator DelayedRefill() {
		yield return null;

		this.Refill();
	}

	public void Confirm() {
		float sensitivity;

		// Each value is parsed into a local first, and set and written to PlayerPrefs only when its
		// text parses as a float.
		if (float.TryParse(hSensitivityField.text, out sensitivity)) {
			manager.hSensitivity = sensitivity;
			PlayerPrefs.SetFloat(manager.hSensitivityKey, manager.hSensitivity);
		}
	
		if (float.TryParse(vSensitivityField.text, out sensitivity)) {
			manager.vSensitivity = sensitivity;
			PlayerPrefs.SetFloat(manager.vSensitivityKey, manager.vSensitivity);
		}
		
		float volume;

		// Volume is parsed into a local first, so unparsable text leaves AudioListener.volume
		// unchanged.
		if (float.TryParse(volumeField.text, out volume)) {
			AudioListener.volume = volume;
			// The stored value is read back from AudioListener.volume after the assignment, so it
			// is whatever the listener holds.
			PlayerPrefs.SetFloat(manager.volumeKey, AudioListener.volume);
		}
		
		manager.mainCamera.fogComponent.enabled = fogToggle.isOn;
		// Booleans are stored as 1 or 0 through Convert.ToInt32.
		PlayerPrefs.SetInt(manager.mainCamera.fogKey, Convert.ToInt32(fogToggle.isOn));
		manager.mainCamera.occlusionComponent.enabled = occlusionToggle.isOn;
		PlayerPrefs.SetInt(manager.mainCamera.occlusionKey, Convert.ToInt32(occlusionToggle.isOn));
		manager.mainCamera.bloomComponent.enabled = bloomToggle.isOn;
		PlayerPrefs.SetInt(manager.mainCamera.bloomKey, Convert.ToInt32(bloomToggle.isOn));
		manager.mainCamera.sunShaftsComponent.enabled = sunShaftsToggle.isOn;
		PlayerPrefs.SetInt(manager.mainCamera.sunShaftsKey, Convert.ToInt32(sunShaftsToggle.isOn));
		manager.mainCamera.colorComponent.enabled = colorToggle.isOn;
		PlayerPrefs.SetInt(manager.mainCamera.colorKey, Convert.ToInt32(colorToggle.isOn));
		
		// Save writes all the keys set above to disk now, rather than waiting for the application
		// to quit.
		PlayerPrefs.Save();

		CloseMenu();
	}
}
