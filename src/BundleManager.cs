using UnityEngine;
using System.Collections;
using System.IO;

/// <summary>
/// Reads the latest downloaded bundle, the folder named by the "latestBundle" pref under
/// persistentDataPath: upgrades/minion.json and upgrades/ship.json (lists of types, each with a
/// "type" title and its "levels"), encounters.json ("story" and "battles" lists of encounters) and
/// the portraits folder, which is packed once into the portrait atlas.
/// </summary>
public class BundleManager : Singleton<BundleManager>
{
	private PortraitManager _portraitManager = new PortraitManager();
	private bool _portraitsStarted;
	private bool _portraitsReady;

	public string BundlePath()
	{
		return Application.persistentDataPath + "/" + PlayerPrefs.GetInt("latestBundle").ToString();
	}

	private object ReadJson(string file)
	{
		return MiniJSON.Json.Deserialize(File.ReadAllText(BundlePath() + "/" + file));
	}

	public IList GetUpgrades(bool minionUpgrades)
	{
		return (IList)ReadJson(minionUpgrades ? "upgrades/minion.json" : "upgrades/ship.json");
	}

	public IList GetEncounters(bool story)
	{
		return (IList)((IDictionary)ReadJson("encounters.json"))[story ? "story" : "battles"];
	}

	/// <summary>
	/// The first call packs the portraits; later calls wait until that has finished.
	/// </summary>
	public IEnumerator LoadPortraits()
	{
		if (!_portraitsStarted) {
			_portraitsStarted = true;
			yield return StartCoroutine(_portraitManager.BuildPortraitAtlas(BundlePath() + "/portraits"));
			_portraitsReady = true;
		}
		while (!_portraitsReady) {
			yield return null;
		}
	}

	public UIAtlas PortraitAtlas()
	{
		return _portraitManager.GetAtlas();
	}
}
