using UnityEngine;
using System.Collections;

/// <summary>
/// Save states of the story encounters, by encounter index, in PlayerPrefs. "enabled" (bool) tells
/// whether the encounter can be played; "unlock" (int) is the index its win unlocks, the next one.
/// Only the first encounter is enabled until another is unlocked.
/// </summary>
public class GameSaver {
	public static Hashtable GetSaveStateByIndex(int index) {
		Hashtable state = new Hashtable();
		state["enabled"] = PlayerPrefs.GetInt("SaveState_" + index, index == 0 ? 1 : 0) == 1;
		state["unlock"] = index + 1;
		return state;
	}

	public static void SetSaveState(int index, bool enabled) {
		PlayerPrefs.SetInt("SaveState_" + index, enabled ? 1 : 0);
		PlayerPrefs.Save();
	}
}
