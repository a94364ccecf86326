using UnityEngine;

/// <summary>
/// The encounter the player chose on the main menu, kept across levels. An empty id starts the
/// walkthrough; index -1 is an encounter with no save state.
/// </summary>
public class MissionDetails : Singleton<MissionDetails> {
	public string encounterId = string.Empty;
	public string encounterType = string.Empty;
	public int encounterIndex = -1;
	public string encounterOneLiner = string.Empty;
	public string encounterStoryTeller = string.Empty;

	public string GetEncounterId() {
		return encounterId;
	}
}
