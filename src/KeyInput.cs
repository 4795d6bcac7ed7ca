/*
 * Describes one rebindable input: its Key slot, a name that doubles as the PlayerPrefs key, and
 * the bound KeyCode. The KeyCode is saved as an int every time the binding is set or reset.
 */
using UnityEngine;
using System.Collections.Generic;
public sealed class KeyInput {
	public Key index;
	public string functionName;
	public KeyCode key;
	public bool repeat;
    public bool editable;

	public KeyInput(Key index, string functionName, bool repeat, bool editable){
       	this.index  		    = index;
        this.functionName	    = functionName;
        this.repeat 		    = repeat;
        this.editable           = editable;
	}

	/// <summary>
	/// Reads the saved binding without changing this.key. Returns false, with the KeyCode default,
	/// when nothing is saved under functionName.
	/// </summary>
	public bool GetPrefKey(out KeyCode key){
        if (PlayerPrefs.HasKey(functionName)) {
            key = (KeyCode)PlayerPrefs.GetInt(functionName);
            return true;
        }
        key = default(KeyCode);
        return false;

    }

	public void SetKey(KeyCode key){
		this.key = key;
        PlayerPrefs.SetInt (functionName, (int)key);
	}

	/// <summary>
	/// Falls back to default(KeyCode), which is KeyCode.None, when the map has no entry for this
	/// slot.
	/// </summary>
	public void SetDefault(Dictionary <Key, KeyCode> defaultMap){
		KeyCode key;
		if (defaultMap.TryGetValue (index, out key)) {
			this.key = key;
		} else {
			this.key = default(KeyCode);
		}
		PlayerPrefs.SetInt (functionName, (int)this.key);
	}
}
