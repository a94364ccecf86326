using UnityEngine;

/// <summary>
/// Names of the levels the game loads.
/// </summary>
public class LevelManager : Singleton<LevelManager> {
	public string MainMenuLevelName() {
		return "MainMenu";
	}

	public string EncounterLevelName() {
		return "Encounter";
	}
}
