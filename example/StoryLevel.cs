// The encounter level's parts for the prologue and the walkthrough (EncounterLevel's AddStoryParts
// hook). The prologue's quality spinner (MissionManager.Switch) turns the art to snes, then nes:
// the ship's "Hull" carries a SpriteSwitcher (atlas elements "<quality>-mothership"), the HUD's bars
// and scrap counter carry UISwitchers (the UI atlases of each quality, registered as
// "Atlases/<quality>" where ResourceManager loads them), and "LEVEL_BG" its TextureSwitcher; each
// starts in the encounter's quality. The HUD's labels carry UIFontSwitchers, which take the blank
// font of the encounter's quality ("Fonts/<quality>") at start. The walkthrough's first target is
// the prefab "_Walkthrough/Asteroid" (the manager adds its HeroVehicle).
using System;
using System.Linq;
using UnityEngine;

public static partial class Levels
{
	static readonly string[] Qualities = { "nes", "snes", "ms" };
	static GameObject _walkthroughAsteroid;
	static UIAtlas[] _qualityAtlases = new UIAtlas[3];
	static UIFont[] _qualityFonts = new UIFont[3];

	static partial void AddStoryParts()
	{
		for (int i = 0; i < 3; i++)
		{
			if (!_qualityAtlases[i])
			{
				_qualityAtlases[i] = Prefab(Qualities[i]).AddComponent<UIAtlas>();
				foreach (string sprite in new[] { "hero-health:10", "ship-health:300", "scrap:32" })
				{
					string[] parts = sprite.Split(':');
					_qualityAtlases[i].spriteList.Add(new UISpriteData { name = parts[0], width = int.Parse(parts[1]), height = 32 });
				}
			}
			Resources.Register("Atlases/" + Qualities[i], _qualityAtlases[i].gameObject);
			if (!_qualityFonts[i])
			{
				_qualityFonts[i] = Prefab(Qualities[i]).AddComponent<UIFont>();
			}
			Resources.Register("Fonts/" + Qualities[i], _qualityFonts[i].gameObject);
			if (_art.GetIndexByName(Qualities[i] + "-mothership") < 0)
			{
				_art.AddElement(Qualities[i] + "-mothership", 200, 240);
			}
		}
		if (!_walkthroughAsteroid)
		{
			_walkthroughAsteroid = Prefab("Asteroid");
			Damage<Damagable>(_walkthroughAsteroid, Damagable.COLLISION_TYPE.SHIP, 100, "Asteroid Death");
			_walkthroughAsteroid.AddComponent<Rigidbody>().isKinematic = true;
			_walkthroughAsteroid.AddComponent<SphereCollider>().radius = 50;
			Art(_walkthroughAsteroid, "asteroid", 100, 100);
		}
		Resources.Register("_Walkthrough/Asteroid", _walkthroughAsteroid);

		GameObject ship = _roots.Find(r => r.name == "Mothership");
		ship.transform.Find("Hull").gameObject.AddComponent<SpriteSwitcher>().spriteName = "mothership";
		GamePlayHUD hud = _roots.Find(r => r.name == "UI Root").GetComponentInChildren<GamePlayHUD>(true);
		foreach (UISprite sprite in new[] { hud._heroHealthBarBg, hud._heroHealthBar, hud._mothershipHealthBar, hud.scrapCounterBackground })
		{
			sprite.gameObject.AddComponent<UISwitcher>();
		}
		foreach (UILabel label in HudLabels(hud))
		{
			label.gameObject.AddComponent<UIFontSwitcher>();
		}
	}

	static UILabel[] HudLabels(GamePlayHUD hud)
	{
		return new[] { hud._heroNameLabel, hud._heroLivesLabel, hud._heroScoreLabel, hud.scrapCounterLabel };
	}

	/// <summary>`show`: the art's quality (hull sprite, background texture, HUD atlas and fonts) and
	/// where the camera is (it shakes).</summary>
	static partial void ShowStory()
	{
		GameObject hull = GameObject.Find("Hull");
		GameObject bg = GameObject.Find("LEVEL_BG");
		GamePlayHUD hud = UnityEngine.Object.FindObjectOfType<GamePlayHUD>();
		if (hull != null && bg != null && hud != null)
		{
			exSprite sprite = hull.GetComponent<exSprite>();
			Console.WriteLine("art: hull " + sprite.atlas.elements[sprite.index].name + ", background " + bg.GetComponent<Renderer>().material.mainTexture.name
				+ ", hud atlas " + hud._mothershipHealthBar.atlas.name
				+ ", hud font " + string.Join("/", HudLabels(hud).Select(l => l.bitmapFont ? l.bitmapFont.name : "none").Distinct())
				+ "; camera at " + Where(Camera.main.transform.position));
		}
	}
}
