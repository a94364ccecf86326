/*
 * Runs a scripted walkthrough mission as a chain of story messages whose dismissal callbacks start
 * the next step. Intro leads to IntroduceMinions, and the third OnMinionKilled leads to
 * FirstTarget. FirstTarget fills heroList from a built-in dictionary through Download, then spawns
 * heroes in order: an asteroid, a simple hero and a final hero. Hero deaths, upgrade finishes and
 * the upgrade and repair dialogs each show explanatory text and add or remove Messenger listeners.
 * The inherited currentHero counter and this class's heroIndex and saw-flags are the shared state
 * that decides which step runs next.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

public class WalkthroughMissionManager : MissionManager {

	/// <summary>
	/// Null until Download runs, so HeroList and SpawnHero need Download to have been called first.
	/// </summary>
	HeroConfig[] heroList;
	/// <summary>
	/// Moves forward once per upgrade dialog shown and picks the hero whose name and deathCry go
	/// into the post-battle summary; it does not follow currentHero.
	/// </summary>
	int heroIndex = 0;

	/// <summary>
	/// Each flag makes its message show once; the upgrade and repair flags also stop their dialog
	/// listeners from being added again.
	/// </summary>
	bool sawUpgradeMessage;
	bool sawRepairMessage;
	bool sawScrapMessage;

	/// <summary>
	/// Counts OnMinionKilled events during the intro; the third one ends that step.
	/// </summary>
	int launchedMinions = 0;
	
	/// <summary>
	/// Replaces destination's MissionManager with this subclass and copies public instance fields
	/// from original by reflection. This class's own fields are all private, so the copied fields
	/// come from base types, which original also has.
	/// </summary>
	public static WalkthroughMissionManager CopyComponent(MissionManager original, GameObject destination) {

		// Unity defers Destroy to the end of the frame, so original can still be read by the copy
		// loop below.
		Destroy(destination.GetComponent<MissionManager>());

		WalkthroughMissionManager copy = destination.AddComponent<WalkthroughMissionManager>();

		// does not copy static fields or properties
		FieldInfo[] fields = copy.GetType().GetFields(
			BindingFlags.Public |
			BindingFlags.Instance 
			);
		foreach (FieldInfo info in fields)
		{
			info.SetValue(copy, info.GetValue(original));
		}
		
		return copy;
	}

	/// <summary>
	/// SpawnHero has already incremented currentHero, so 1 means the asteroid at index 0 was beaten
	/// and 2 means the first hero was beaten. Each message's callback spawns the next hero; other
	/// values do nothing.
	/// </summary>
	protected override void OnUpgradeFinish() {
		if(currentHero == 1) {
			StoryManager.Instance().SetHeroMessage("Excellent! Now, there wouldn't be much to the game if you spent the entire time blowing up asteroids. Let's bring in an actual Hero.", true, () => {
				SpawnHero();
			});
		} else if (currentHero == 2) {
			StoryManager.Instance().SetHeroMessage("A battle is composed of multiple Heroes. Every time you kill a Hero, the next Hero becomes smarter, ore agile, and more powerful.|Your goal, through the Mothership, is to outlive these Heroes. ", true, () => {
				SpawnHero();
			});
		}
	}

	/// <summary>
	/// Spawns list[currentHero] at the offscreen point, drives it on, and then increments
	/// currentHero. Once currentHero reaches the list length, nothing is spawned.
	/// </summary>
	protected override void SpawnHero() {

        HeroConfig[] list = HeroList();

        if (currentHero < list.Length)
        {

			HeroConfig lastHero = null;
			HeroConfig hero = list[currentHero];
			if(currentHero > 0) {
				lastHero = list[currentHero - 1];
			}

			bool asteroidBattle = hero.getBool("bossBattle");
			
			bool lastAsteroidBattle = lastHero != null ? lastHero.getBool("bossBattle") : false;

			heroType = hero.getString("hero_type_id");

            GameObject lastHeroObject = currentHeroObject;

			HeroVehicle heroVehicle;
			// Index 0 loads the asteroid resource and adds a HeroVehicle at runtime. Later indices
			// overwrite heroType with BASIC and use the prefab's own HeroVehicle, so the HUD
			// sprite below gets BASIC.
			if(currentHero == 0) {
				Debug.Log("Spawning asteroid");
				currentHeroObject = (GameObject)GameObject.Instantiate(Resources.Load("_Walkthrough/Asteroid"));
				heroVehicle = currentHeroObject.AddComponent<HeroVehicle>();
			} else {
				heroType = "BASIC";
				currentHeroObject = Instantiate(PrefabForHeroType(false)) as GameObject;
				heroVehicle = currentHeroObject.GetComponent<HeroVehicle>();
			}

            currentHeroObject.transform.position = offscreen.transform.position;
            heroVehicle._config = hero;
            heroVehicle.name = hero.heroName;

            GamePlayHUD.Instance().UpdateSprite(heroType);
            StartCoroutine(DriveOnScreen(heroVehicle));

            GamePlayHUD.Instance().ClearPortraitTexture();
            
            Messenger.Broadcast("OnNewHero", currentHeroObject.name, HeroesLeft());

            // Incremented last so currentHero counts heroes spawned so far; OnMothershipDie
            // decrements it to spawn the same hero again.
            currentHero++;
        }
	}



	/// <summary>
	/// Branches on the config's order value. Order 2, the final hero, ends the walkthrough and
	/// loads the main menu. Order 0, the asteroid, keeps the object until the scrap message is
	/// dismissed. Any other order destroys the hero at once and starts SpawnHealthAndWait.
	/// </summary>
	public override void OnHeroDie(Vector3 pos, HeroVehicle hero) {
		if(hero._config.getInt("order") == 2) {
			hero.DestroyForReal();
			StoryManager.Instance().SetHeroMessage("And that's the end of the walkthrough. I wish you luck in your battles. Long Live Mothership!", true, () => {
				Application.LoadLevel(Singleton<LevelManager>.Instance.MainMenuLevelName());
			});
		} else if(hero._config.getInt("order") == 0) {
			StoryManager.Instance().SetHeroMessage("After you destory a target, scrap will appear. Collect these scrap with your minions. Scrap can be spent to repair and upgrade your minions and ship.", true, () => {
                hero.DestroyForReal();
                StartCoroutine(SpawnHealthAndWait(pos));
            });
		} else {
			hero.DestroyForReal();
			StartCoroutine(SpawnHealthAndWait(pos));
		}
	}

	/// <summary>
	/// Revives after the message: decrementing currentHero before SpawnHero makes the same config
	/// spawn again. For example, with currentHero at 2 it becomes 1 and list[1] respawns. Health is
	/// restored and the current hero object is destroyed first.
	/// </summary>
	public override void OnMothershipDie(MothershipVehicle mothership) {
		StoryManager.Instance().SetHeroMessage("Whoa. Looks like you died. Normally you'd explode in spectacular fashion, but because this is the walkthrough, I'll revive you.", true,
		                                       () => {
			currentHero--;
			mothership.GetDamagable().Health = mothership.GetDamagable().MaxHealth;
			mothership.isDestroyed = false;
			this.currentHeroObject.GetComponent<HeroVehicle>().DestroyForReal();
			SpawnHero();
		});

	}

	/// <summary>
	/// The first call puts the scrap explanation before the summary; later calls go straight to
	/// proceedToUpgrades.
	/// </summary>
	protected override void ShowUpgraderDialog() {

		Action proceedToUpgrades = () => {

			HeroConfig config = HeroList()[heroIndex];
			heroIndex++;
			string heroName = config.heroName;
			string heroQuote = config.getString("deathCry");
			
			// Marks the inherited data dictionary, which travels with the PostBattleMessage, as
			// coming from the walkthrough.
			data["walkthrough_mission"] = "true";
			
			Messenger.Broadcast<PostBattleMessage>("OnUpgradeDialog", new PostBattleMessage(heroName, null, null, heroQuote, data));

			// Added only until ShowingUpgraderDialog sets sawUpgradeMessage, and that handler
			// removes itself, so the upgrade explanation shows once.
			if(!sawUpgradeMessage) {
				Messenger.AddListener("ShowingUpgraderDialog", ShowingUpgraderDialog);
			}
		};

		if(!sawScrapMessage) {
			sawScrapMessage = true;
			StoryManager.Instance().SetHeroMessage("After all scrap is collected or disappears, a summary screen will display showing statistics for the last battle.|From here, you can move onto the next target or choose to upgrade your minions.", true, proceedToUpgrades);
		} else {
			proceedToUpgrades();
		}

	}

	void ShowingUpgraderDialog() {
		// Unsubscribes before anything else so the handler runs once even if the dialog shows
		// again.
		Messenger.RemoveListener("ShowingUpgraderDialog", ShowingUpgraderDialog);
		// Gives 40 scrap so the player can afford an upgrade while the explanation is shown.
		GameObject.Find("Mothership").GetComponent<MothershipVehicle>().AddScrap(40);
		sawUpgradeMessage = true;

		StoryManager.Instance().SetHeroMessage("There are (4) different types of minion upgrades:|Speed: Moves faster, reloads faster, but does less damage on impact.|Two Hit: Can take multiple hits while flying, but does less damage on impact.|Shield: Defensive, can take multiple hits while stationary.|Split: Splits into three seeking minions, each individual minion does less damage on impact.|There are three levels for each minion upgrade, each level improving on damage, health, speed, and/or reload speed.|You purchase these upgrades with scrap.|I gave you some scrap, so go ahead and upgrade some of your minions. Afterwards, tap the repair button.", true, () => {
			if(!sawRepairMessage) {
				Messenger.AddListener("ShowingRepairDialog", ShowingRepairDialog);
			}
		});
	}

	/// <summary>
	/// Adds 40 scrap and deals 40 damage on the HeroProjectile layer so the Mothership has damage
	/// to repair, then unsubscribes and marks the repair message as seen.
	/// </summary>
	void ShowingRepairDialog() {
		GameObject.Find("Mothership").GetComponent<MothershipVehicle>().AddScrap(40);
		GameObject.Find("Mothership").GetComponent<Damagable>().OnDamage(40, LayerMask.NameToLayer("HeroProjectile"));
		Messenger.RemoveListener("ShowingRepairDialog", ShowingRepairDialog);
		sawRepairMessage = true;
		StoryManager.Instance().SetHeroMessage("Finally, the repair dialog. Here, you can spend scrap to repair the Mothership.", true, () => {

		});
	}

	/// <summary>
	/// Builds the mission data in the shape Download reads: a heroes list whose entries have name,
	/// _id and directives. Each directive has action and waitAfter. The order values 0 to 2 match
	/// the indices that SpawnHero and OnHeroDie branch on.
	/// </summary>
	IDictionary buildWalkthroughHeroList() {

		return new Dictionary<string, object> {
			{"name", "Walkthrough Mission"},
			{"hero_type_id", "BASIC"},
			{"backstory", null},
			{"story", null},
			{"index", null},
			{"_id", "walkthrough"},
			{"heroes", new List<IDictionary>{
				new Dictionary<string, object> {
					{"_id", "paltry_asteroid"},
					{"hero_type_id", "BASIC"},
					{"order", 0},
					{"name", "Paltry Asteroid"},
					{"moveSpeed", "100"},
					{"health", 100},
					{"asteroidBattle", false},
					{"hero_list_id", "12345678"},
					{"directives", new List<IDictionary>{
					}},
				},
				new Dictionary<string, object> {
					{"_id", "simple_hero"},
					{"hero_type_id", "BASIC"},
					{"order", 1},
					{"name", "Simple Hero"},
					{"moveSpeed", "100"},
					{"health", 250},
					{"asteroidBattle", false},
					{"hero_list_id", "12345678"},
					{"directives", new List<IDictionary>{
					}},
				},
				new Dictionary<string, object> {
					{"_id", "end_hero"},
					{"hero_type_id", "BASIC"},
					{"order", 2},
					{"name", "Difficult Hero"},
					{"moveSpeed", "700"},
					{"missiles", true},
					{"health", 400},
					{"asteroidBattle", false},
					{"hero_list_id", "12345678"},
					{"directives", FinalHeroDirectives()},
				},

			}  }
		};
	}

	/// <summary>
	/// Builds the final hero's six directives in list order. Download reads only action and
	/// waitAfter from each, giving strings from "MOVE | 1" to "FIRE MISSILE | 2".
	/// </summary>
	List<IDictionary> FinalHeroDirectives() {

		List<IDictionary> list = new List<IDictionary>();
		
		Hashtable directive = new Hashtable();
		
		directive["_id"] = "d1";
		directive["action"] = "MOVE";
		directive["waitAfter"] = "1";
		directive["hero_id"] = "510e0ba70d728d101a000003";
		directive["order"] = 0;
		
		list.Add(directive);
		
		
		// A new Hashtable is needed for each entry; writing to the same one again would make every
		// list element the same object, holding the last values.
		directive = new Hashtable();
		
		directive["_id"] = "d2";
		directive["action"] = "MOVE";
		directive["waitAfter"] = "2";
		directive["hero_id"] = "510e0ba70d728d101a000003";
		directive["order"] = 1;
		
		list.Add(directive);
		
		
		
		directive = new Hashtable();
		
		directive["_id"] = "d3";
		directive["action"] = "MOVE";
		directive["waitAfter"] = "0.5";
		directive["hero_id"] = "510e0ba70d728d101a000003";
		directive["order"] = 2;
		
		list.Add(directive);
		
		
		
		directive = new Hashtable();
		
		directive["_id"] = "d4";
		directive["action"] = "MOVE";
		directive["waitAfter"] = "1.5";
		directive["hero_id"] = "510e0ba70d728d101a000003";
		directive["order"] = 3;
		
		list.Add(directive);
		
		
		
		directive = new Hashtable();
		
		directive["_id"] = "d5";
		directive["action"] = "MOVE";
		directive["waitAfter"] = "1";
		directive["hero_id"] = "510e0ba70d728d101a000003";
		directive["order"] = 4;
		
		list.Add(directive);
		
		
		
		directive = new Hashtable();
		
		directive["_id"] = "d5";
		directive["action"] = "FIRE MISSILE";
		directive["waitAfter"] = "2";
		directive["hero_id"] = "510e0ba70d728d101a000003";
		directive["order"] = 5;
		
		list.Add(directive);
		
		
		return list;
	}

	/// <summary>
	/// Ignores encId except to store it (FirstTarget passes null) and builds a HeroConfig per hero
	/// from the built-in dictionary instead of fetching anything.
	/// </summary>
	public virtual void Download(string encId) {
		currentEncounterId = encId;

		IDictionary full = buildWalkthroughHeroList();

		IList heroes = (IList)full["heroes"];

		heroList = new HeroConfig[heroes.Count];

		for(int i = 0; i < heroes.Count; i++) {
			IDictionary hero = (IDictionary)heroes[i];
			string name = hero["name"].ToString();
			string heroId = hero["_id"].ToString();

			// An empty directives list, as for the first two heroes, gives a zero-length string
			// array.
			IList directives = (IList)hero["directives"];

			string[] directiveStrings = new string[directives.Count];

			for(int d = 0; d < directives.Count; d++) {
				IDictionary directive = (IDictionary)directives[d];
				string action = directive["action"].ToString();
				string wait = directive["waitAfter"].ToString();

				// For example, action MOVE with waitAfter "0.5" gives "MOVE | 0.5".
				directiveStrings[d] = action + " | " + wait;
			}

			heroList[i] = new HeroConfig(directiveStrings, hero, name);
			// heroId comes from _id and is what IndexOfHero compares.
			heroList[i].heroId = heroId;
		}
	}

	/// <summary>
	/// Spawns the first hero, then starts the inherited metrics coroutine.
	/// </summary>
	public void SpawnHeroWalkthrough() {
		SpawnHero();
		StartCoroutine(metrics());
	}

	protected override HeroConfig[] HeroList() {
		return heroList;
	}

	void OnDestroy() {
		// Also removes the OnMinionKilled listener in case the intro never reached its third kill.
		Messenger.Cleanup();
		Messenger.RemoveListener("OnMinionKilled", OnMinionKilled);
	}

	/// <summary>
	/// Linear search by heroId through the list that Download filled; returns -1 when no config
	/// matches.
	/// </summary>
	int IndexOfHero(HeroVehicle vehicle) {
		for(int i = 0; i < HeroList().Length; i++) {
			if(HeroList()[i].heroId == vehicle._config.heroId) {
				return i;
			}
		}

		return -1;
	}
	
	/// <summary>
	/// Entry point of the walkthrough chain.
	/// </summary>
	public void BeginWalkthrough() {

		Intro();
	}

	/// <summary>
	/// Dismissing this message calls IntroduceMinions.
	/// </summary>
	void Intro() {
		StoryManager.Instance().SetStoryTeller("Sam R");
		StoryManager.Instance().SetHeroMessage("Hey there. Sam R, here. I'm the developer of Mothership and I'm here to run through a quick tutorial.|Mothership is a reverse shoot-em-up where you play as the bad guy killing the player instead of the player killing the bad guys.|Take a look at that ship on the right. She's yours. We call her Mothership.", true, IntroduceMinions);
	}

	/// <summary>
	/// Turns on the Mothership's ports and starts counting minion kills. Touch input is turned off
	/// while the message is shown and turned back on when it is dismissed.
	/// </summary>
	void IntroduceMinions() {
		_mothershipVehicle.EnablePorts(true, MothershipVehicle.PortStatus.ON);
		Messenger.AddListener("OnMinionKilled", OnMinionKilled);
		EasyTouch.instance.enable = false;
		StoryManager.Instance().SetHeroMessage("You should see three red guys on Mothership's front hull. They're called minions and they're your only form of ammo.|You can control these minions by tapping and holding a minion then dragging a path around the play area, then releasing. Give it a try with these three minions.", true, () => {
			EasyTouch.instance.enable = true;
		});
	}

	void OnMinionKilled() {
		Debug.Log("Minion killed");
		launchedMinions++;
		// The third kill makes launchedMinions 3, which passes the test; removing the listener
		// stops later kills from repeating the message.
		if(launchedMinions > 2) {
			Messenger.RemoveListener("OnMinionKilled", OnMinionKilled);
			StoryManager.Instance().SetHeroMessage("Hey, looks like you got it. You may notice it takes a bit of time until the minion is ready. This is called 'reload time'.|Let's get you a target, now.", true, FirstTarget);
		}
	}

	/// <summary>
	/// Download must run first because SpawnHero reads heroList through HeroList.
	/// </summary>
	void FirstTarget() {
		Download(null);
		SpawnHeroWalkthrough();
	}
}
