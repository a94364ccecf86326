/*
 * Runs one battle encounter against the mothership. It loads the encounter's list of hero
 * configurations, spawns the heroes one at a time, and decides whether the battle is won or lost.
 * Start reads the encounter id and does one of three things: it loads a battle file from
 * persistent storage, builds the built-in tutorial mission, or hands over to a walkthrough
 * component. Hero and mothership deaths arrive as Messenger events registered in OnEnable. A
 * hero's death runs the pickup sequence, which sets two flags. The long-running metrics coroutine
 * turns those flags into a metrics POST and then an upgrade dialog, and the OnUpgradeFinish event
 * spawns the next hero.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using System.IO;
using Ionic.Zlib;

using DarkTonic.MasterAudio;

/// <summary>
/// Several steps are virtual, and Start branches on whether the runtime type is
/// WalkthroughMissionManager, so a subclass can replace the hero list, the download and the
/// spawning.
/// </summary>
public class MissionManager : MonoBehaviour
{
	private CurtainHelper _curtainHelper;

	/// <summary>
	/// Payload of the "OnUpgradeDialog" broadcast. battleData is the Hashtable from the most recent
	/// metrics report, so it is null until one report has been built.
	/// </summary>
	public struct PostBattleMessage {
		public string heroName;
		public string heroSpriteName;
		public string heroObit;
		public string nextHeroSpriteName;
		public Hashtable battleData;

		public PostBattleMessage(string name, string sprite, string nextSprite, string obit, Hashtable data) {
			this.heroName = name;
			this.heroSpriteName = sprite;
			this.heroObit = obit;
			this.nextHeroSpriteName = nextSprite;
			this.battleData = data;
		}
	}
	
	/// <summary>
	/// Prefix for both the metrics POST and the score POST; being static, it is shared by every
	/// instance.
	/// </summary>
	public static string BaseUrl = "http://mothership.example";

	public GameObject basicHeroPrefab;
	public GameObject juggernautHeroPrefab;
	public GameObject scientistHeroPrefab;
	
	public GameObject basicHeroFinalPrefab;
	public GameObject juggernautHeroFinalPrefab;
	public GameObject scientistHeroFinalPrefab;

	public GameObject finalBossPrefab;

	public GameObject healthPrefab;
	public GameObject scrapPrefab;

	public GameObject mothershipExplosionPrefab;
	public GameObject mothershipWreckagePrefab;
	
	/// <summary>
	/// offscreen is where new heroes appear and start their drive on, offscreenWin is where the
	/// mothership flies to, and offscreenLose is where heroes travel after the player loses.
	/// </summary>
	public GameObject offscreen;
	public GameObject offscreenWin;
	public GameObject offscreenLose;

	/// <summary>
	/// Must carry a SphereCollider: SpawnHealthAndWait casts its Collider and scatters pickups
	/// inside that sphere's radius around its centre.
	/// </summary>
	public GameObject healthSpawn;
	
	public AudioClip music1prefab;
	public AudioClip music2prefab;
	
	public AudioClip winMusic;
	public AudioClip loseMusic;

	public Texture2D defaultPortrait;

	/// <summary>
	/// Each field's deployDebris is set on every spawn from the new hero's "asteroidBattle" flag.
	/// </summary>
	public AsteroidField[] asteroids;

	private InGameMenu _gameMenu;
	
	/// <summary>
	/// The hero spawned most recently. SpawnHero replaces it, and only BossSwap still uses the
	/// previous object.
	/// </summary>
	protected GameObject currentHeroObject;
	/// <summary>
	/// Set at the end of SpawnHealthAndWait and cleared by the metrics loop, which then shows the
	/// upgrade dialog.
	/// </summary>
	protected bool needsUpgraderDialogDisplay;

	protected MothershipVehicle _mothershipVehicle;
	private HeroAIManager _manager;

	/// <summary>
	/// Count of heroes spawned so far, so the active hero is HeroList()[currentHero - 1] and
	/// currentHero is the index of the next one to spawn.
	/// </summary>
	public int currentHero;

	/// <summary>
	/// Incremented by the "OnMinionFired" event, sent in each metrics report, then reset to zero.
	/// </summary>
	private int launchedMinions;
	
	/// <summary>
	/// Set from each spawned hero's "hero_type_id" and matched exactly against upper-case names in
	/// PrefabForHeroType.
	/// </summary>
	protected string heroType = "BASIC";
	
	protected string currentEncounterId = string.Empty;

	/// <summary>
	/// Filled by Download and returned by HeroList; subclasses can supply their own list by
	/// overriding HeroList.
	/// </summary>
	private HeroConfig[] heros;
	/// <summary>
	/// The last metrics report, which ShowUpgraderDialog passes on inside PostBattleMessage.
	/// </summary>
	protected Hashtable data;

	/// <summary>
	/// Set in OnApplicationQuit; while it is true, OnHeroDie does nothing.
	/// </summary>
	private bool quitting;

	/// <summary>
	/// Keeps OnMothershipDie from running twice, and keeps SpawnHero and OnHeroDie from declaring a
	/// win once the mothership is gone.
	/// </summary>
	private bool mothershipDead;
	/// <summary>
	/// Set once the pickups are gone and no missiles remain; the metrics loop sends a report and
	/// clears it.
	/// </summary>
	private bool postMetrics;

	//Prologue only
	private bool firstFauxDeath = true;
	/// <summary>
	/// Until TutorialEnd sets this, the tutorial's last hero is revived at low health instead of
	/// destroyed.
	/// </summary>
	private bool reallyKillPrologueHero = false;
	
	public int MaxPathNodes = 18;
	
	/// <summary>
	/// A fresh GUID for each Download, sent as "timestamp" in every metrics report of this run so
	/// they can be grouped.
	/// </summary>
	private string uniqueishId = string.Empty;

	#region
	/// <summary>
	/// Includes the hero being spawned when called before SpawnHero increments currentHero: with 5
	/// heroes, the first spawn broadcasts 5.
	/// </summary>
	public int HeroesLeft() {
		return HeroList().Length - currentHero;
	}
	
	/// <summary>
	/// The scene must contain objects named "_MinesAndShields", "UI Root" and "Mothership"; if Find
	/// returns null, the GetComponent call throws.
	/// </summary>
	protected virtual void Awake() {
		Application.targetFrameRate = 60;
		_manager = GameObject.Find("_MinesAndShields").GetComponent<HeroAIManager>();

		_curtainHelper = GameObject.Find("UI Root").GetComponentInChildren<CurtainHelper>();
		_mothershipVehicle = GameObject.Find("Mothership").GetComponent<MothershipVehicle>();
	}
	
	private void Start() {
		MasterAudio.TriggerPlaylistClip("ambient");
		
		Random.seed = (int)Time.time;

		// A null or empty id means no encounter was chosen, and the walkthrough branch below runs.
		string encId = Singleton<MissionDetails>.Instance.GetEncounterId();
		if (encId != null && encId.Length > 0) {
			// The tutorial first plays its intro story, and only that story's callback runs the
			// same setup as the other encounters.
			if (encId == "tutorial") {
				StoryManager.Instance().SetTutorialStory("In 2180, the Long War was finally coming to an end.|" +
				                                         "With MOTHERSHIP forces defeated and nothing left to lose, civilian vessels attempt to flee, most finding death at enemy hands.|" +
				                                         "One ship finds something with the potential to change everything...", true,
				                                         delegate() {
					_curtainHelper.AnimateCurtain(true, Color.black, Color.clear, 0.5f, null);
					// StartBattle is handed to the hero message as its callback, so the battle
					// starts from there and not from this method.
					StoryManager.Instance().SetHeroMessage(Singleton<MissionDetails>.Instance.encounterOneLiner, true, StartBattle);
					StoryManager.Instance().SetStoryTeller(Singleton<MissionDetails>.Instance.encounterStoryTeller);
					StoryManager.Instance().SetForwardMessage("...", true, true);
					Messenger.Broadcast("OnMissionStart");
					Download(encId);
				});
			} else {
				StoryManager.Instance().SetHeroMessage(Singleton<MissionDetails>.Instance.encounterOneLiner,true,StartBattle);
				StoryManager.Instance().SetStoryTeller(Singleton<MissionDetails>.Instance.encounterStoryTeller);
				StoryManager.Instance().SetForwardMessage("...",true,true);
				Messenger.Broadcast("OnMissionStart");
				Download(encId);
			}
		} else {
			// If this is already a walkthrough manager, it opens the curtain and begins. Otherwise
			// a WalkthroughMissionManager copy is added to this object with four references copied
			// over, and that component's own Start takes the first branch.
			if (GetType() == typeof(WalkthroughMissionManager)){
				_curtainHelper.AnimateCurtain(true, Color.black, Color.clear, 0.5f, delegate(){
					WalkthroughMissionManager wtManager = (WalkthroughMissionManager)this;
					wtManager.BeginWalkthrough();
				});
			} else {
				WalkthroughMissionManager wtManager = WalkthroughMissionManager.CopyComponent(this, this.gameObject);
				wtManager.offscreen = offscreen;
				wtManager.healthSpawn = healthSpawn;
				wtManager.scrapPrefab = scrapPrefab;
				wtManager.basicHeroPrefab = basicHeroPrefab;

				// Resets the HUD to an empty hero state while the walkthrough takes over.
				GamePlayHUD.Instance().ClearPortraitTexture();
				GamePlayHUD.Instance().SetHeroHealthCount(0f, 1f, true);
				GamePlayHUD.Instance().SetNewHero(string.Empty, 0);
			}
		}
	}
	
	protected virtual HeroConfig[] HeroList() {
		return heros;
	}
	
	/// <summary>
	/// For a normal encounter, reads
	/// persistentDataPath/&lt;latestBundle&gt;/battles/&lt;encId&gt;.json. For example,
	/// latestBundle 3 and id "abc" read ".../3/battles/abc.json", and a missing file makes
	/// ReadAllText throw. The tutorial instead builds its dictionary in memory and adds a
	/// TutorialMission component.
	/// </summary>
	protected virtual void Download(string encId) {
		currentEncounterId = encId;
		
		IDictionary dict;
		if (currentEncounterId != "tutorial") {		
			string bundleIndex = PlayerPrefs.GetInt("latestBundle").ToString();
			string json = System.IO.File.ReadAllText(Application.persistentDataPath + "/" + bundleIndex + "/battles/" + encId + ".json");

			dict = (IDictionary)MiniJSON.Json.Deserialize(json);
		} else {
			dict = buildTutorialMission();
			gameObject.AddComponent <TutorialMission>();
		}

		IList heroes = (IList)dict["heroes"];
		
		heros = new HeroConfig[heroes.Count];

		uniqueishId = System.Guid.NewGuid().ToString();
		
		for (int i = 0; i < heroes.Count; ++i) {
			IDictionary hero = (IDictionary)heroes[i];
			
			string name = hero["name"].ToString();
			string heroId = hero["_id"].ToString();
			
			IList directives = (IList)hero["directives"];
			
			// Each directive becomes "action | waitAfter", with waitAfter written in the invariant
			// culture. For example, action "fire" with waitAfter 1.5 gives "fire | 1.5", and a
			// null waitAfter gives "fire | ".
			string[] strings = new string[directives.Count];
			
			for (int j = 0; j < directives.Count; ++j) {
				IDictionary directive = (IDictionary)directives[j];
				var action = directive["action"].ToString();
				var waitAfter = System.Convert.ToString(directive["waitAfter"], System.Globalization.CultureInfo.InvariantCulture);
				strings[j] = action + " | " + waitAfter;
			}
			
			// The whole hero dictionary is kept, so later getBool and getString calls can read any
			// of its keys.
			heros[i] = new HeroConfig(strings, hero, name);
			heros[i].heroId = heroId;
		}
		
		// This local, not the field, is used only to pick the storyteller sprite; the field is set
		// per hero in SpawnHero.
		string heroType = ((string)dict["hero_type_id"]).ToLower();
		
		// A missing key reads as null through the non-generic IDictionary indexer, just like an
		// explicit null. MiniJSON returns whole numbers as long, hence the cast.
		if(dict["storyTellerIndex"] != null){
			long storyTeller = (long)dict["storyTellerIndex"];
			StoryManager.Instance().SetStorytellerSprite(BuildSpriteName(heroType, (int)storyTeller));
		}else{
			StoryManager.Instance().SetStorytellerSprite(null);
		}
		
		StoryManager.Instance().SetReadyToContinue(true);
		StoryManager.Instance().SetForwardMessage("Tap to Continue",true,false);

		_curtainHelper.AnimateCurtain(true, Color.black, Color.clear, 0.5f, null);
	}

	/// <summary>
	/// Spawns the first hero, then starts the metrics loop, which runs for the rest of the battle.
	/// </summary>
	private void StartBattle() {
		SpawnHero();
		StartCoroutine(metrics());
	}
	
	/// <summary>
	/// Fills heros from the "heroSet" of a Resources text asset. Directives are kept as their plain
	/// string form, without the "action | waitAfter" formatting that Download uses.
	/// </summary>
	private void BuildLevels() {
                TextAsset heroData = (TextAsset) Resources.Load("HeroData/JuggernautHero");
                IDictionary json = (IDictionary) MiniJSON.Json.Deserialize(heroData.text);
                IList heroset = (IList) json["heroSet"];
                heros = new HeroConfig[heroset.Count];
                for (int i = 0; i < heroset.Count; i++) {
                        IDictionary hero = (IDictionary) heroset[i];
                        string name = hero["name"].ToString();
                        IList directives = (IList) hero["directives"];
                        string[] strings = new string[directives.Count];
                        for (int j = 0; j < directives.Count; j++) {
                                strings[j] = directives[j].ToString();
                        }
                        heros[i] = new HeroConfig(strings, hero, name);
                }
        }

	private void OnApplicationQuit() {
		quitting = true;
	}
	
	#endregion
	#region Prologue Ending
	/// <summary>
	/// Recursive coroutine. Index 0 switches to "snes", index 1 to "nes", each followed by 3
	/// seconds and a further flash, and index 2 shows the final message, whose callback starts
	/// TutorialEnd. Every step opens with a white flash, a sound and a shake.
	/// </summary>
	IEnumerator QualitySpinner(int index) {
		string[] vals = new string[]{
			"snes", "nes"
		};
		_curtainHelper.AnimateCurtain(false, Color.white, Color.clear, 0.1f, null);
		MasterAudio.PlaySound("wormhole");
		Singleton<CameraShake>.Instance.DoShake(20);
		if (index < vals.Length) {
			Switch(vals[index]);
			yield return new WaitForSeconds(3f);

			_curtainHelper.AnimateCurtain(false, Color.white, Color.clear, 0.1f, null);
			MasterAudio.PlaySound("wormhole");
			Singleton<CameraShake>.Instance.DoShake(20);
			StartCoroutine(QualitySpinner(index + 1));
		} else {
			StoryManager.Instance().SetHeroMessage("{M=portrait-02}(Let's get out of here!!)", true, delegate() {
				StartCoroutine(TutorialEnd());
			});
		}
	}
				
	/// <summary>
	/// Setting the flag first means any later death of the tutorial hero destroys it. The
	/// mothership then flies off, the next mission unlocks, and a fade to black loads the main
	/// menu.
	/// </summary>
	IEnumerator TutorialEnd() {
		reallyKillPrologueHero = true;
		yield return StartCoroutine(MothershipFlyOff());
		UnlockNextMission();
		yield return StartCoroutine(_curtainHelper.AnimateCurtainRoutine(false, Color.clear, Color.black, 0.6f, LoadMainMenu));
	}
	
	public void LoadMainMenu() {
		Application.LoadLevel("MainMenu");
	}
	#endregion
	
	#region Death Functionality
	/// <summary>
	/// Records the active hero (index currentHero - 1) as fallen under "hero_" plus its id. If it
	/// was the last hero and the mothership lives, that is a win, or a staged death in the
	/// tutorial. A boss-battle hero is not destroyed here, because SpawnHero's BossSwap removes it.
	/// Otherwise the hero is destroyed and the pickup sequence runs.
	/// </summary>
	public virtual void OnHeroDie(Vector3 pos, HeroVehicle hero) {
		HeroConfig[] heroes = HeroList();
		if (!quitting) {
			PlayerPrefs.SetString("hero_" + heroes[currentHero - 1].heroId, "a");
			// currentHero at or past the list length means no hero remains to spawn.
			if (!mothershipDead && currentHero >= HeroList().Length) {
                                if (Singleton<MissionDetails>.Instance.encounterId == "tutorial") {
                                        if (!reallyKillPrologueHero) {
						// Only the first staged death shows the message and starts QualitySpinner;
						// later hits just reset the health below.
						if (firstFauxDeath) {
							_mothershipVehicle.EnablePorts(false, MothershipVehicle.PortStatus.OFF);
							StoryManager.Instance().SetHeroMessage("{H=portrait-01}You fools! Those explosions are going to cause a-", true, delegate() {
								StartCoroutine(QualitySpinner(0));
							});
							firstFauxDeath = false;
						}

						hero.GetDamagable().Health = 0.1f; //adjust this for the amount the little school bus can take and stay alive without dying
						hero.effectivelyDead = false;
                                        } else {
						hero.DestroyForReal();
					}
				} else { 
					hero.DestroyForReal();
					YouWin();
				}
			} else {
				bool bossBattle = heroes[currentHero - 1].getBool("bossBattle");
				if (bossBattle) {
					SpawnHero();
				} else {
					hero.DestroyForReal();
					StartCoroutine(SpawnHealthAndWait(pos));
				}
			}
		}
	}
	
	/// <summary>
	/// Saves the scrap under the encounter id plus "_Scrap", for example "abc_Scrap". The flag is
	/// set before YouLose so that repeated events are ignored.
	/// </summary>
	public virtual void OnMothershipDie(MothershipVehicle mothership) {
		if (!mothershipDead) {
			mothership.DestroyPorts();

			PlayerPrefs.SetInt(Singleton<MissionDetails>.Instance.encounterId + "_Scrap", (int)mothership.GetScrap());

			mothershipDead = true;
			YouLose(mothership);
		}
	}
	
	/// <summary>
	/// Time.timeScale is global and survives scene loads, so it is reset before reloading the
	/// encounter scene.
	/// </summary>
	public void RetryBattle() {
		Time.timeScale = 1.0f;
		Application.LoadLevel(Singleton<LevelManager>.Instance.EncounterLevelName());
	}
	
	/// <summary>
	/// The pickups burst from the death point to random spots over 0.6 seconds, fade out over 4
	/// seconds and are destroyed. The coroutine then waits for missiles to clear before raising the
	/// two flags for the metrics loop.
	/// </summary>
	protected virtual IEnumerator SpawnHealthAndWait(Vector3 pos) {
		// Random.Range with ints excludes the upper bound, so 2 to 4 scrap pieces spawn, and after
		// them one health pickup.
		int scrapCount = UnityEngine.Random.Range(2,5);
		SphereCollider sc = (SphereCollider)healthSpawn.GetComponent<Collider>();
		// The last slot holds the health pickup: with scrapCount 3, slots 0 to 2 are scrap and
		// slot 3 is health.
		exSprite[] sprites = new exSprite[scrapCount + 1];
		Vector3[] randPos = new Vector3[scrapCount + 1];
		Vector3 startPos = new Vector3(pos.x, pos.y, 0f);
		Vector3 center = sc.transform.position;
		for (int i = 0; i <= scrapCount; ++i) {
			Vector2 rand = UnityEngine.Random.insideUnitCircle * sc.radius;
			randPos[i] = center + new Vector3(rand.x, rand.y, 0);
			
			GameObject instance = (GameObject)Instantiate(i < scrapCount ? scrapPrefab : healthPrefab, startPos, UnityEngine.Quaternion.identity);
			sprites[i] = instance.GetComponent<exSprite>();
		}
		float move = 0.6f;
		float moveElapse = 0f;

		while (moveElapse < move) {
			for (int i = 0; i < sprites.Length; ++i) {
				exSprite s = sprites[i];
				// A pickup destroyed elsewhere in the meantime compares equal to null through
				// Unity's overloaded equality, and is skipped.
				if (s != null) {
					s.gameObject.transform.position = Vector3.Lerp(startPos, randPos[i], moveElapse/move);
				}
			}
			moveElapse += Time.deltaTime;
			yield return null;
		}
		
		float aliveTime = 4f;
		float elapsed = 0f;
		
		while (elapsed < aliveTime) {
			foreach	(exSprite s in sprites) {
				if (s != null) {
					Color c = s.color;
					// Alpha falls linearly, for example to 0.5 at 2 seconds of the 4.
					c.a = 1f - elapsed/aliveTime;
					s.color = c;
				}
			}
			
			elapsed += Time.deltaTime;
			yield return null;
		}
		
		
		foreach	(exSprite s in sprites) {
			if (s != null) {
				Destroy(s.gameObject);
			}
		}
		
		while (_manager.GetMissileCount() > 0) {
			yield return null;
		}
		
		// The one-frame gap between the two flags lets the metrics loop build this.data before it
		// shows the dialog that sends that data.
		postMetrics = true;
		
		yield return null;
		
		needsUpgraderDialogDisplay = true;
	}
	
	/// <summary>
	/// finalForm picks the boss-form prefab. "MIXED" maps to finalBossPrefab either way, and any
	/// other type returns null.
	/// </summary>
	public GameObject PrefabForHeroType(bool finalForm) {
		if (!finalForm) {
			if (heroType == "BASIC") {
				return basicHeroPrefab;
			}
			if (heroType == "JUGGERNAUT") {
				return juggernautHeroPrefab;
			}
			if (heroType == "SCIENTIST") {
				return scientistHeroPrefab;
			}
			if (heroType == "MIXED") {
				return finalBossPrefab;
			}
		} else {
			if (heroType == "BASIC") {
				
				return basicHeroFinalPrefab;
			}
			if (heroType == "JUGGERNAUT") {
				return juggernautHeroFinalPrefab;
			}
			if (heroType == "SCIENTIST") {
				return scientistHeroFinalPrefab;
			}
			if (heroType == "MIXED") {
				return finalBossPrefab;
			}
		}
	
		return null;
	}

	#endregion
	#region Post Battle * not including the Screen the battle scene is given
	/// <summary>
	/// Runs every frame until the game state is INIT or WIN. Each time postMetrics is set, and once
	/// more on stopping, it reports the hero that just finished. For example, a 30-second fight
	/// that takes the mothership from 200 to 150 health sends battle_length 30 and damage_taken 50.
	/// </summary>
	protected IEnumerator metrics() {
                int lastHeroNumber = 1;
                float lastTime = Time.timeSinceLevelLoad;
                MothershipVehicle mv = _mothershipVehicle;
                float lastHealth = mv.GetComponent<Damagable>().currentHealth;
                float currHealth = 200;

		bool stop = false; 
		do {
                        stop = (GameState.Instance._gameState == GameState.GAMESTATE.INIT
                                || GameState.Instance._gameState == GameState.GAMESTATE.WIN);
                        if (postMetrics || stop) {
				if (!stop && GameState.Instance._gameState != GameState.GAMESTATE.INIT) {
                                        currHealth = mv.GetComponent<Damagable>().currentHealth;
				}

                                // lastHeroNumber is 1-based: HeroList()[lastHeroNumber - 1] is the hero
                                // whose fight is being reported. It starts at 1 for the first
                                // hero.
                                if (lastHeroNumber != -1) {
                                        float battleDuration = Time.timeSinceLevelLoad - lastTime;
                                        string heroId = HeroList()[lastHeroNumber - 1].GetHeroId();
                                        HeroConfig hero = HeroList()[lastHeroNumber - 1];

                                        data = new Hashtable();
					data ["timestamp"] = uniqueishId;
					data["battle_length"] = battleDuration;
					data["damage_taken"] = lastHealth - currHealth;
					data["death"] = (GameState.Instance._gameState == GameState.GAMESTATE.GAMEOVER);
					data["hero_name"] = hero.getString ("name");
					data["battle_type"] = hero.getString ("hero_type_id");
					data["encounter_id"] = currentEncounterId;
					data["metric_type"] = "encounter";
					data["minion_count"] = launchedMinions;

					if (GameState.Instance._gameState == GameState.GAMESTATE.WIN) {
						data["winning"] = true;
					}

					// -1 marks "no best time yet". With 40 stored and 35 this time, 35 is saved
					// and reported.
					float bestTime = PlayerPrefs.GetFloat(heroId + "_besttime", -1f);
					if (bestTime == -1f || battleDuration < bestTime) {
						PlayerPrefs.SetFloat(heroId + "_besttime", battleDuration);
						bestTime = battleDuration;
						PlayerPrefs.Save();
					}

					data["best_time"] = bestTime;

					// The request is sent without waiting for or reading a reply.
					if (currentEncounterId != null) {
						new CI.Request().POST(MissionManager.BaseUrl + "/metrics", data);
					}
				}

				lastTime = Time.timeSinceLevelLoad;
                                lastHealth = currHealth;

				// The next report covers the hero spawned after this one. The next hero is not spawned
				// yet, so currentHero is the 1-based index of the reported one.
				lastHeroNumber = currentHero + 1;
				launchedMinions = 0;
				
				postMetrics = false;
			}
			
			// Checked after the report in the same pass, so a report already pending is sent
			// before the dialog appears.
			if (needsUpgraderDialogDisplay) {
				needsUpgraderDialogDisplay = false;
				ShowUpgraderDialog();
			}
			
			yield return null;
		} while (!stop);
	}
	
	/// <summary>
	/// The next hero's "bossBattle" flag selects the boss prefab. When both the previous hero and
	/// the next one are boss battles, BossSwap puts the new form in the old one's place; otherwise
	/// the hero drives on from offscreen. Once the list is used up, the battle is won unless the
	/// mothership is dead.
	/// </summary>
	protected virtual void SpawnHero() {
		if (currentHero < HeroList().Length) {
			HeroConfig currentHeroConfig = null;
			HeroConfig nextHeroConfig = heros[currentHero];
			
			if (currentHero > 0) {
				currentHeroConfig = heros[currentHero - 1];
			}

			bool bossBattle = nextHeroConfig.getBool("bossBattle");
			bool currentBossBattle = currentHeroConfig != null ? currentHeroConfig.getBool("bossBattle") : false;

			heroType = nextHeroConfig.getString("hero_type_id");
			
			GameObject oldHero = currentHeroObject;
			
			currentHeroObject = (GameObject)Instantiate(PrefabForHeroType(bossBattle));
			currentHeroObject.transform.position = offscreen.transform.position;
			HeroVehicle hero = currentHeroObject.GetComponent<HeroVehicle>();
			
			hero._config = nextHeroConfig;
			
			hero.name = nextHeroConfig.heroName; //heroName AND name were equal, so only keeping name
			
			
			GamePlayHUD.Instance().UpdateSprite(heroType);
			 
			
			// StartCoroutine runs the coroutine up to its first yield at once, so DriveOnScreen
			// reads currentHero before the increment below: 0 for the first hero.
			if (bossBattle && currentBossBattle)
				StartCoroutine(BossSwap(oldHero, hero));
			else
				StartCoroutine(DriveOnScreen(hero));
			
			// SPRITE STUFF
			string spriteName = BuildSpriteName(heroType.ToLower(), currentHero);
			GamePlayHUD.Instance().SetPortraitTexture(spriteName);
			// /SPRITE STUFF

			Messenger.Broadcast("OnNewHero", currentHeroObject.name, HeroesLeft());
			
			// Incremented after the broadcast, so HeroesLeft in that message still counts the hero
			// being spawned.
			currentHero += 1;

			bool enableAsteroids = hero._config.getBool("asteroidBattle");
			foreach (AsteroidField field in asteroids) {
				field.deployDebris = enableAsteroids;
			}
			
		} else {
			if (!mothershipDead) {
				YouWin();
			}
		}
	}

	/// <summary>
	/// The hero that just finished is at currentHero - 1. The next hero's sprite name stays empty
	/// when no hero follows.
	/// </summary>
	protected virtual void ShowUpgraderDialog() {
		HeroConfig justFinishedHero = HeroList()[currentHero - 1];
		
		string heroName = justFinishedHero.heroName;
		string heroDeathCry = justFinishedHero.getString("deathCry");
		
		string completedSpriteName = BuildSpriteName(justFinishedHero.getString("hero_type_id").ToLower(), currentHero - 1);
		
		string heroSpriteName = string.Empty;
		if (currentHero < HeroList().Length) {
			HeroConfig hero = HeroList()[currentHero];
			heroSpriteName = BuildSpriteName(hero.getString("hero_type_id").ToLower(), currentHero);
		}
		
		Messenger.Broadcast("OnUpgradeDialog", new PostBattleMessage(heroName, completedSpriteName, heroSpriteName, heroDeathCry, this.data));
	}

	protected virtual void OnUpgradeFinish() {
		SpawnHero();
	}
	
	/// <summary>
	/// Parses the HUD score label as a long, so the label must hold only digits; long.Parse throws
	/// otherwise.
	/// </summary>
	private void postScore() {
		long score = long.Parse(GamePlayHUD.Instance()._heroScoreLabel.text);
		Hashtable data = new Hashtable();
		data.Add("score", score.ToString());
		StartCoroutine(PostScoreAsync(data));
	}
	
	/// <summary>
	/// Polls the request every frame until it is done, then decodes the reply. Only a "status" of
	/// "new_low_score" changes the HUD.
	/// </summary>
	private IEnumerator PostScoreAsync(Hashtable data) {
		CI.Request theRequest = new CI.Request();
		Debug.Log(BaseUrl + "/score/" + currentEncounterId);
		theRequest.POST(BaseUrl + "/score/" + currentEncounterId, data);
		
		while (!theRequest.requestState.isDone) {
			yield return null;
		}
		
		string stringResult = theRequest.requestState.responseData.ToString();
		
		Hashtable result = (Hashtable)JSON.JsonDecode(stringResult);
		if (result == null) {
			Debug.LogWarning("Could not parse JSON response!");
		} else {
			string successProperty = (string)result["status"];
			if (successProperty == "new_low_score") {
				GamePlayHUD.Instance().ShowNewLowScoreMessage();
			}
		}
	}
	
	/// <summary>
	/// Downloads the hero's "photo_url" into the portrait, or clears the portrait when the config
	/// has no URL.
	/// </summary>
	private IEnumerator LoadHeroImage(HeroVehicle hero) {
		string url = hero._config.getString("photo_url");
		if (url != null) {
			WWW www = new WWW(url);
			yield return www;
			GamePlayHUD.Instance().SetPortraitTexture(www.texture);
		} else {
			GamePlayHUD.Instance().SetPortraitTexture((Texture2D)null);
		}
	}
	#endregion
	
	#region Win Lose
	private void YouLose(MothershipVehicle mothership) {
                StartCoroutine(MothershipLose(mothership));
	}
	
	/// <summary>
	/// Broadcasts the win, sets the win state, unlocks the next mission and starts the win music.
	/// It then begins the fly-off and posts the score without waiting for the fly-off.
	/// </summary>
	private void YouWin() {
		Messenger.Broadcast("OnWin");
		GameState.Instance.SetOnWin();
		UnlockNextMission();
		if (winMusic != null) {
			MasterAudio.TriggerPlaylistClip(winMusic.name);
		}
		
		StartCoroutine(MothershipWin());
		
		postScore();
	}
	
	/// <summary>
	/// The save state at this mission's index holds, under "unlock", the index of the mission to
	/// unlock, and the cast requires a boxed int. An index of -1 means there is nothing to unlock.
	/// </summary>
	private void UnlockNextMission() {
		int missionIndex = Singleton<MissionDetails>.Instance.encounterIndex;
		if (missionIndex > -1) {
			Hashtable completedSaveState = GameSaver.GetSaveStateByIndex(missionIndex);
			if (completedSaveState != null) {
				System.Object unlockObj = completedSaveState["unlock"];
				if (completedSaveState != null && unlockObj != null) {
					int unlock = (int)unlockObj;
					GameSaver.SetSaveState(unlock, true);
				}
			}
		}
	}
	#endregion

	#region Win
	/// <summary>
	/// Aims for 20 explosions over 4 seconds, one every 0.2 seconds, but spawns at most one per
	/// frame, so slow frames can produce fewer. Each explosion's x is drawn from the collider
	/// bounds, minus 30 units at the right edge.
	/// </summary>
	IEnumerator ExplodeMothership(MothershipVehicle mothership) {
		float explodeDuration = 4f;
		float elapsed = 0f;
		
		float explosionCount = 20;
		float completedExplosions = 0;
		float explodeInterval = explodeDuration/explosionCount;
		
		while (elapsed < explodeDuration) {
			if (elapsed > explodeInterval * completedExplosions){
				Vector3 worldPt = new Vector3(UnityEngine.Random.Range(mothership.GetComponent<Collider>().bounds.min.x, mothership.GetComponent<Collider>().bounds.max.x - 30f), UnityEngine.Random.Range(mothership.GetComponent<Collider>().bounds.min.y, mothership.GetComponent<Collider>().bounds.max.y), LayerManager._3_5);
				Instantiate(mothershipExplosionPrefab, worldPt, mothershipExplosionPrefab.transform.rotation);
				completedExplosions++;

				MasterAudio.PlaySound("Mothership Death");
				Singleton<CameraShake>.Instance.DoShake(40);
			}
			
			elapsed += Time.deltaTime;
			yield return null;
		}
	}

	/// <summary>
	/// The current hero leaves, the ship explodes behind a white fade, and the wreckage replaces it
	/// before the fade opens again. Then the loss is broadcast and the remaining heroes fly past.
	/// </summary>
	IEnumerator MothershipLose(MothershipVehicle mothership) {
                HeroVehicle veh = currentHeroObject.GetComponent<HeroVehicle>();
		//Tell the current hero to run offscreen
		veh.OnHeroWin();
		veh.ClearDirectives();

		//Blow up ship and fade away
		yield return StartCoroutine(ExplodeMothership(mothership));
		yield return StartCoroutine(_curtainHelper.AnimateCurtainRoutine(false, Color.clear, Color.white, 3, null));
		
		//Enable Wreckage and destroy mothership
		Singleton<CameraShake>.Instance.DoShake(100);
		Instantiate(mothershipWreckagePrefab, mothership.transform.position, mothershipWreckagePrefab.transform.rotation);
		Destroy(mothership.gameObject);
		yield return StartCoroutine(_curtainHelper.AnimateCurtainRoutine(true, Color.white, Color.clear, 3, null));
		
		//Show you lose message
		Messenger.Broadcast("OnLose");
		GameState.Instance.SetOnLose();
		
		
		//Spawn other heroes taunting you
		if (currentHeroObject != null) {
			StartCoroutine (CurrentHeroWin ());
		}
		
		MasterAudio.TriggerPlaylistClip(loseMusic.name);

                float lastDeploy = 0.0f;
                float waitToDeploy = 2.3f;
                // currentHero is already past the current hero, so it is the first one not yet
                // spawned. Each remaining hero flies past 2.3 seconds after the one before.
                for (int i = currentHero; i < HeroList().Length; i++) {
			while (lastDeploy < waitToDeploy) {
				lastDeploy += Time.deltaTime;
				yield return null;
			}
			lastDeploy = 0;
			StartCoroutine(SpawnHeroWin(i));
		}
	}

	/// <summary>
	/// Moves the current hero to offscreenLose over 3 seconds, then clears the AI manager's
	/// vehicle.
	/// </summary>
	IEnumerator CurrentHeroWin() {
		Vector3 start = currentHeroObject.transform.position;
		Vector3 end = offscreenLose.transform.position;

		HeroVehicle veh = currentHeroObject.GetComponent<HeroVehicle>();
		veh.OnHeroWin();
		veh.ClearDirectives();

		float duration = 3f;
		float elapsed = 0f;
		while (elapsed < duration) {
			currentHeroObject.transform.position = Vector3.Lerp(start, end, elapsed/duration);
			elapsed += Time.deltaTime;
			yield return null;
		}
		
		_manager.SetVehicle(null);
	}
	
	/// <summary>
	/// Uses the prefab for the last spawned hero type for every passing hero, and takes only the
	/// name from that hero's config.
	/// </summary>
	IEnumerator SpawnHeroWin(int index) {
		if (index < HeroList().Length) {
			HeroConfig config = HeroList()[index];
			GameObject go = (GameObject) Instantiate(PrefabForHeroType(false));
			go.transform.position = offscreen.transform.position;
			
			HeroVehicle hero = go.GetComponent<HeroVehicle>();
			hero.name = config.heroName;

			Vector3 start = go.transform.position;
			Vector3 end = offscreenLose.transform.position;

			float duration = 3f;
			float elapsed = 0f;
			while (elapsed < duration) {
				go.transform.position = Vector3.Lerp(start, end, elapsed/duration);
			
				elapsed += Time.deltaTime;
				yield return null;
			}
		}
	}
		
	/// <summary>
	/// Turns the mother ship's ports off and destroys every Deployable left in the scene before the
	/// fly-off.
	/// </summary>
	IEnumerator MothershipWin() {
		GameObject mothership = GameObject.Find("Mothership");
		MothershipVehicle veh = mothership.GetComponent<MothershipVehicle>();
		veh.EnablePorts(false, MothershipVehicle.PortStatus.OFF);

		Deployable[] leftOvers = (Deployable[])FindObjectsOfType(typeof(Deployable));
		foreach (Deployable left in leftOvers) {
			Destroy(left.gameObject);
		}
		
		yield return StartCoroutine(MothershipFlyOff());
	}

	/// <summary>
	/// Moves the mothership toward offscreenWin over 6 seconds, one lerp step per frame.
	/// </summary>
	IEnumerator MothershipFlyOff() {
		GameObject mothership = GameObject.Find("Mothership");
		Vector3 end = offscreenWin.transform.position;
		Vector3 start = mothership.transform.position;
		
		float moveTime = 6.0f;
		float currentTime = 0;
		while (currentTime < moveTime) {
			mothership.transform.position = Vector3.Lerp(start, end, (currentTime / moveTime));
			currentTime += Time.deltaTime;
			yield return null;
		}
	}
		
	#endregion
	IEnumerator BossSwap(GameObject oldHero, HeroVehicle hero) {
		// The new boss form takes the old form's place and the old object is removed in the same
		// frame; a frame later, once the new form has started, the AI manager drives it.
		currentHeroObject.transform.position = oldHero.transform.position;
		Destroy(oldHero);
		yield return null;
		_manager.SetVehicle(hero);
		hero.OnHeroReady();
	}
	
	/// <summary>
	/// Drives the hero from offscreen to the middle hero node over 4 seconds, and switches to the
	/// "BattleMusic" playlist if it is not already playing. The first hero (currentHero 0) starts
	/// its type's track, and the last hero, when currentHero is Length - 1, starts the fast track;
	/// the heroes in between keep the current track. Afterwards the AI manager takes control of the
	/// hero.
	/// </summary>
	protected IEnumerator DriveOnScreen(HeroVehicle hero) {
		float duration = 4f;
		float currentDuration = 0f;
		
		Vector3 start = offscreen.transform.position;
		Vector3 end = _manager.MiddleHeroNode().transform.position;
		
		PlaylistController controller = PlaylistController.InstanceByName("PlaylistController", true);
		AudioClip currentClip = controller.CurrentPlaylistClip;
		if (controller.CurrentPlaylist.playlistName != "BattleMusic") {
			MasterAudio.ChangePlaylistByName("BattleMusic", true);
		}
 
		
		if (hero._spawnClip != null)
		MasterAudio.PlaySound(hero._spawnClip.name);
		
		if (currentHero == 0) {
			string musicType = "BattleMusic_" + hero._config.getString("hero_type_id").ToLower();
			if (currentClip == null || currentClip.name != musicType){
				MasterAudio.TriggerPlaylistClip(musicType);
			}
		} else if (currentHero >= HeroList().Length - 1) {
			string musicType = "BattleMusicFast_" + hero._config.getString("hero_type_id").ToLower();
			if (currentClip == null || currentClip.name != musicType){
				MasterAudio.TriggerPlaylistClip(musicType);
			}
		}
		
		while (currentDuration < duration) {
			// The hero can be destroyed during the drive, and a destroyed object compares equal to
			// null.
			if (hero != null) {
				hero.GetComponent<Rigidbody>().MovePosition(Vector3.Lerp(start, end, currentDuration/duration));
			}
			currentDuration += Time.deltaTime;
			
			yield return null;
		}
		
		MasterAudio.PauseSoundGroup("Hero Movement");
		
		Messenger.Broadcast("OnHeroReady");
		
		_manager.SetVehicle(hero);
		
		if (hero != null){
			hero.GetComponent<Rigidbody>().MovePosition(end);
			hero.OnHeroReady();
		}
	}
	
	/// <summary>
	/// Only the index affects the result: 0 gives "portrait-01" and 11 gives "portrait-12".
	/// </summary>
	private string BuildSpriteName(string type, int zeroIndex){
		return "portrait-"+(zeroIndex+1).ToString("00");
		
	}
	
	/// <summary>
	/// Same shape as the battle JSON that Download reads, with a single hero and no directives. The
	/// mission-level "MIXED" type only feeds the storyteller lookup, while the hero's own "BASIC"
	/// sets the field in SpawnHero.
	/// </summary>
	private IDictionary buildTutorialMission() {
		return new Dictionary<string, System.Object> {
				{ "name", "Tutorial Mission" },
				{ "hero_type_id", "MIXED" },
				{ "backstory", null },
				{ "story", null },
				{ "index", null },
				{ "_id", "tutorial" },
				{ "heroes", new List<IDictionary> {
                	new Dictionary<string, System.Object> {
        	        	{ "_id", "tutorial_boss" },
	                        { "hero_type_id", "BASIC" },
				{ "order", 0 },
	                        { "name", "Mysterious Enemy Ship" },
                		{ "moveSpeed", "100" },
        		        { "health", 500 },
        			{ "asteroidBattle", false },
        			{ "hero_list_id", "52893b1711d53b466b000001" },
				{ "directives", new List<IDictionary>() }
		              }
		          }
                	}
		};
	}
	private void OnMinionFired() {
		launchedMinions++;
	}

	#region IoC
	/// <summary>
	/// Each listener added here is removed in OnDisable with the same signature, so disabling and
	/// re-enabling does not register a handler twice.
	/// </summary>
	private void OnEnable() {
		Messenger.AddListener("OnUpgradeFinish", OnUpgradeFinish);
		Messenger.AddListener<Vector3, HeroVehicle>("OnHeroDie", OnHeroDie);
		Messenger.AddListener<MothershipVehicle>("OnMothershipDie", OnMothershipDie);
		Messenger.AddListener("OnBattleRetry", RetryBattle);
		Messenger.AddListener("OnMinionFired", OnMinionFired);
	}

	private void OnDisable() {
		Messenger.RemoveListener("OnUpgradeFinish", OnUpgradeFinish);
		Messenger.RemoveListener<Vector3, HeroVehicle>("OnHeroDie", OnHeroDie);
		Messenger.RemoveListener<MothershipVehicle>("OnMothershipDie", OnMothershipDie);
		Messenger.RemoveListener("OnBattleRetry", RetryBattle);
		Messenger.RemoveListener("OnMinionFired", OnMinionFired);
	}
	#endregion
	
	

	
	/// <summary>
	/// Reloads the atlases, then passes the quality name to every SpriteSwitcher and UISwitcher and
	/// to one TextureSwitcher. It does nothing when no ResourceManager instance exists.
	/// </summary>
	void Switch(string type) {
		if(Singleton<ResourceManager>.Instance == null)
			return;

		Singleton<ResourceManager>.Instance.LoadAtlases();
		
		SpriteSwitcher[] allsprites = FindObjectsOfType( typeof( SpriteSwitcher ) ) as SpriteSwitcher[];
		foreach ( SpriteSwitcher switcher in allsprites ) {
			switcher.SetUp();
			switcher.OnSpriteQualityChange(type);
		}
		
		UISwitcher[] allui = FindObjectsOfType( typeof( UISwitcher ) ) as UISwitcher[];
		
		foreach ( UISwitcher switcher in allui ) {
			switcher.SetUp(type);
		}


		TextureSwitcher textureSwitcher = FindObjectOfType( typeof( TextureSwitcher ) ) as TextureSwitcher;
		textureSwitcher.OnTextureQualityChange(type);
	}
}
