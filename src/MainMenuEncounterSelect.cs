using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Fills the main menu's encounter cards, one per encounter of the chosen list in the bundle, under
/// grid. Cards are pooled and reused for the other list. A card's GO starts its encounter.
/// </summary>
public class MainMenuEncounterSelect : MonoBehaviour
{
	public EncounterItem itemPrefab;
	public UIGrid grid;

	private List<EncounterItem> _items = new List<EncounterItem>();
	private IList _encounters;

	public void DownloadEncounters(bool story)
	{
		StopCoroutine("FillEncounters");
		StartCoroutine("FillEncounters", story);
	}

	IEnumerator FillEncounters(bool story)
	{
		// The cards tint the portraits from the atlas, so it must be packed first.
		yield return StartCoroutine(Singleton<BundleManager>.Instance.LoadPortraits());
		_encounters = Singleton<BundleManager>.Instance.GetEncounters(story);

		foreach (EncounterItem old in _items) {
			old.PrepareForReuse();
			old.gameObject.SetActive(false);
		}

		for (int i = 0; i < _encounters.Count; i++) {
			IDictionary encounter = (IDictionary)_encounters[i];
			EncounterItem item = i < _items.Count ? _items[i] : NewItem();
			item.id = encounter["_id"].ToString();
			item.gameObject.name = item.id;
			item.gameObject.SetActive(true);
			// Only story encounters carry an index and a save state; the others are always open.
			Hashtable saveState = IndexOf(encounter) > -1 ? GameSaver.GetSaveStateByIndex(IndexOf(encounter)) : null;
			item.UpdateData(item.id, encounter["name"].ToString(), encounter["hero_type_id"].ToString(), (string)encounter["backstory"], (IList)encounter["heroes"], saveState);
			item.LoadHighScore(item.id);
		}
		grid.Reposition();
	}

	private EncounterItem NewItem()
	{
		EncounterItem item = (EncounterItem)Instantiate(itemPrefab);
		item.transform.parent = grid.transform;
		item.transform.localScale = Vector3.one;
		item.gameObject.SetActive(true);
		EventDelegate.Add(item._play.transform.parent.GetComponent<UIButton>().onClick, delegate() { Play(item); });
		EventDelegate.Add(item.cover.GetComponent<UIButton>().onClick, item.OnCoverClick);
		_items.Add(item);
		return item;
	}

	private static int IndexOf(IDictionary encounter)
	{
		return encounter["index"] != null ? System.Convert.ToInt32(encounter["index"]) : -1;
	}

	private void Play(EncounterItem item)
	{
		foreach (IDictionary encounter in _encounters) {
			if (encounter["_id"].ToString() == item.id) {
				Choose(encounter);
				Application.LoadLevel(Singleton<LevelManager>.Instance.EncounterLevelName());
			}
		}
	}

	/// <summary>
	/// Keeps the chosen encounter of the bundle's list for its level (MissionDetails).
	/// </summary>
	public static void Choose(IDictionary encounter)
	{
		MissionDetails details = Singleton<MissionDetails>.Instance;
		details.encounterId = encounter["_id"].ToString();
		details.encounterType = encounter["hero_type_id"].ToString();
		details.encounterIndex = IndexOf(encounter);
		details.encounterOneLiner = (string)encounter["oneLiner"];
		details.encounterStoryTeller = (string)encounter["storyTeller"];
	}
}
