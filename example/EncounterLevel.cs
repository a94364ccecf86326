// The host's encounter level (the battle): the objects the game finds by name or its jobs need, and
// the prefabs it instantiates (built once, kept out of the scene). The screen is 1024 x 768 world
// units around the origin: the ship on the left (ports facing +x), the hero's lanes on the right,
// its shield nodes in the middle and its mine nodes in a column at the ship's front edge. Other
// files add their parts through the partial hooks at the end of EncounterLevel().
using System;
using System.Collections.Generic;
using UnityEngine;

public static partial class Levels
{
	static exAtlas _art;
	static GameObject _explosion, _basicHero, _shot, _scrap, _health, _wreckage;
	static MinionPhysicsVehicle[] _minions;

	public static int Layer(string name) { return LayerMask.NameToLayer(name); }

	static void EncounterLevel()
	{
		// Made now, so they hear the mission's first messages.
		GameState state = Singleton<GameState>.Instance;
		ResourceManager resources = Singleton<ResourceManager>.Instance;
		BattlePrefabs();
		LayerTable();
		MainCamera();
		TimeKeeperObject();

		GameObject bg = Root("LEVEL_BG", 0, 0, 10);
		MeshRenderer bgRenderer = bg.AddComponent<MeshRenderer>();
		bg.AddComponent<Background>();
		TextureSwitcher textures = bg.AddComponent<TextureSwitcher>();
		textures.nesTexture = new Texture2D(1024, 768) { name = "nes-bg" };
		textures.snesTexture = new Texture2D(1024, 768) { name = "snes-bg" };
		textures.msTexture = new Texture2D(1024, 768) { name = "ms-bg" };
		bgRenderer.material.mainTexture = textures.nesTexture;

		GameObject ui = UIRoot();
		// The HUD sizes its hero bar by the "hero-health" sprite and shows portraits "portrait-NN".
		foreach (string s in new[] { "portrait-01", "portrait-02", "portrait-03", "portrait-04", "portrait-05", "hero-health" })
			if (Atlas().GetSprite(s) == null) Atlas().spriteList.Add(new UISpriteData { name = s, width = s == "hero-health" ? 10 : 96, height = 96 });
		StoryObjects(ui);
		GameplayPanel(ui);

		GameObject nodes = Root("_MinesAndShields");
		nodes.AddComponent<HeroAIManager>();
		for (int i = 0; i < 5; i++) Node<HeroMovementNode>(nodes, "HeroNode", i, SpatialNode.SpatialNodeZone.HERO, 350, 240 - 120 * i);
		for (int i = 0; i < 5; i++) Node<ShieldNode>(nodes, "ShieldNode", i, SpatialNode.SpatialNodeZone.MID, 100, 240 - 120 * i);
		for (int i = 0; i < 11; i++) Node<MineNode>(nodes, "MineNode", i, SpatialNode.SpatialNodeZone.FAR, -310, 350 - 70 * i);

		Mothership();

		GameObject mm = Root("MissionManager");
		MissionManager manager = mm.AddComponent<MissionManager>();
		manager.basicHeroPrefab = _basicHero;
		manager.scrapPrefab = _scrap;
		manager.healthPrefab = _health;
		manager.mothershipExplosionPrefab = _explosion;
		manager.mothershipWreckagePrefab = _wreckage;
		manager.offscreen = Child(mm, "Offscreen", 700, 0);
		manager.offscreenWin = Child(mm, "OffscreenWin", -1000, 0);
		manager.offscreenLose = Child(mm, "OffscreenLose", 1000, 0);
		manager.healthSpawn = Child(mm, "HealthSpawn", 0, 0);
		SphereCollider spawn = manager.healthSpawn.AddComponent<SphereCollider>();
		spawn.radius = 150;
		spawn.enabled = false;
		manager.winMusic = Clip("WinMusic");
		manager.loseMusic = Clip("LoseMusic");
		manager.asteroids = new AsteroidField[0];

		AddPostBattleScreens(ui);
		AddInGameMenu(ui);
		AddOtherHeroes(manager);
		AddStoryParts();
	}

	// The post-battle screens (upgrader, summary, repair), the in-game menu, and the other heroes,
	// fields and walkthrough parts are added by other files.
	static partial void AddPostBattleScreens(GameObject uiRoot);
	static partial void AddInGameMenu(GameObject uiRoot);
	static partial void AddOtherHeroes(MissionManager manager);
	static partial void ShowOtherHeroes();
	static partial void AddStoryParts();
	static partial void ShowStory();

	/// <summary>Which game layers touch: minions hit the hero (Default), its projectiles, mines and
	/// shields and the pickups (Ignore Raycast); the ship takes projectiles and mines.</summary>
	static void LayerTable()
	{
		int minion = Layer("Minion"), ship = Layer("Mothership"), shot = Layer("HeroProjectile"), mine = Layer("HeroMine"), shield = Layer("HeroShield");
		int[] layers = { 0, 2, minion, ship, shot, mine, shield, UILayer };
		HashSet<int> touching = new HashSet<int> { minion * 32, minion * 32 + 2, minion * 32 + shot, minion * 32 + mine, minion * 32 + shield,
			ship * 32 + shot, ship * 32 + mine, ship * 32, 0 };
		foreach (int a in layers)
			foreach (int b in layers)
				Physics.IgnoreLayerCollision(a, b, !touching.Contains(a * 32 + b) && !touching.Contains(b * 32 + a));
	}

	/// <summary>The object with StoryManager: "StoryPanel" with the storyteller's labels and portrait,
	/// and the prologue's full-screen "TutorialStory" label.</summary>
	static void StoryObjects(GameObject ui)
	{
		GameObject story = Child(ui, "StoryManager");
		GameObject panel = Child(story, "StoryPanel", 0, -250);
		Sprite(panel, "StoryPortrait", string.Empty, -400, 0);
		Label(panel, "StoryTeller", string.Empty, -250, 60);
		Label(panel, "StoryMessage", string.Empty, 0, 0);
		Label(panel, "StoryForward", string.Empty, 350, -60);
		Label(story, "TutorialStory", string.Empty);
		story.AddComponent<StoryManager>();
	}

	static void GameplayPanel(GameObject ui)
	{
		GameObject panel = Child(ui, "GameplayPanel");
		GamePlayHUD hud = panel.AddComponent<GamePlayHUD>();
		hud._heroPortrait = Sprite(panel, "HeroPortrait", string.Empty, 250, 340);
		hud._heroNameLabel = Label(panel, "HeroName", string.Empty, 300, 360);
		hud._heroLivesLabel = Label(panel, "HeroLives", string.Empty, 480, 360);
		hud._heroLifeSprite = Sprite(panel, "HeroLifeSymbol", "symbol-basic", 450, 360);
		hud._heroHealthContainer = Child(panel, "HeroHealth", 300, 330);
		hud._heroHealthBarBg = Sprite(hud._heroHealthContainer, "HeroHealthBarBg", "hero-health");
		hud._heroHealthBar = Sprite(hud._heroHealthContainer, "HeroHealthBar", "hero-health");
		hud._mothershipHealthBar = Sprite(panel, "ShipHealthBar", "ship-health", -350, 360);
		hud._mothershipHealthBar.width = 300;
		hud._heroScoreLabel = Label(panel, "Score", "00000000", 0, 360);
		hud._newLowScoreMessage = Label(panel, "NewLowScore", string.Empty, 0, 100);
		hud.scrapCounterContainer = Child(panel, "ScrapCounter", -150, 420);
		hud.scrapCounterBackground = Sprite(hud.scrapCounterContainer, "ScrapBackground", "scrap");
		hud.scrapCounterBackground.height = 32;
		hud.scrapCounterLabel = Label(hud.scrapCounterContainer, "ScrapCount", "0");
	}

	static T Node<T>(GameObject parent, string name, int slot, SpatialNode.SpatialNodeZone zone, float x, float y) where T : SpatialNode
	{
		T node = Child(parent, name + slot, x, y).AddComponent<T>();
		node.slot = slot;
		node._zone = zone;
		return node;
	}

	/// <summary>"Mothership": its body collider, core, three ports facing +x and seven damage
	/// panels (shown as health drops; the encounter type keeps some).</summary>
	static void Mothership()
	{
		GameObject go = Root("Mothership", -400, 0);
		go.layer = Layer("Mothership");
		MothershipVehicle ship = go.AddComponent<MothershipVehicle>();
		// The node a hero's teleport missile flies to last.
		go.AddComponent<SpatialNode>()._zone = SpatialNode.SpatialNodeZone.MOTHERSHIP;
		Damage<Damagable>(go, Damagable.COLLISION_TYPE.SHIP, 300, "Mothership Death");
		go.AddComponent<BoxCollider>().size = new Vector3(200, 240, 100);
		Art(Child(go, "Hull"), "mothership", 200, 240);
		Art(Child(go, "Core", -20, 0, -0.2f), "nes-core-3", 40, 40).gameObject.AddComponent<CoreStatus>();
		ship.ports = new Port[3];
		for (int i = 0; i < 3; i++)
		{
			GameObject p = Child(go, "Port" + (i + 1), 130, 100 - 100 * i);
			p.transform.localRotation = Quaternion.Euler(0, 90, 0);
			// Ignore Raycast: the heroes' beams aimed at the ship see its hull, not a port.
			p.layer = 2;
			BoxCollider box = p.AddComponent<BoxCollider>();
			box.size = new Vector3(40, 40, 40);
			box.isTrigger = true;
			ship.ports[i] = p.AddComponent<Port>();
			ship.ports[i].minionPrefabs = _minions;
		}
		ship.damageObjects = new GameObject[7];
		for (int i = 0; i < 7; i++)
		{
			ship.damageObjects[i] = Art(Child(go, "Damage" + (i + 1), -80 + 25 * i, 90 - 30 * i, -0.3f), "damage-" + (i + 1), 30, 30).gameObject;
			ship.damageObjects[i].SetActive(false);
		}
	}

	// ---- prefabs ----

	static void BattlePrefabs()
	{
		if (_basicHero)
		{
			return;
		}
		_art = new exAtlas { name = "Sprites" };
		foreach (string q in new[] { "nes", "snes", "ms" })
			for (int i = 0; i < 4; i++)
			{
				_art.AddElement(q + "-core-" + i, 40, 40);
				if (i > 0) _art.AddElement(q + "-minion-2hit-lvl" + i + "-1", 32, 32);
			}
		_explosion = Prefab("Explosion");
		Art(_explosion, "explosion", 64, 64).gameObject.AddComponent<exSpriteAnimation>().AddClip("Explode", 0.5f);
		_explosion.AddComponent<EffectTime>().playDuration = 0.5f;

		DebrisParticleEffect radial = Debris("DebrisRadial"), directional = Debris("DebrisDirectional");
		string[] types = { "Drone", "Speed", "Split", "Shield", "2Hit" };
		Type[] classes = { typeof(MinionTypeBase), typeof(SpeedMinion), typeof(SplitMinion), typeof(ShieldMinion), typeof(DoubleHealthMinion) };
		_minions = new MinionPhysicsVehicle[types.Length];
		for (int i = 0; i < types.Length; i++)
		{
			_minions[i] = Minion(types[i], classes[i], radial, directional);
		}
		SplitMinion split = _minions[2].GetComponent<SplitMinion>();
		split.splitMinionPrefab = Minion("Seeker", typeof(MinionTypeBase), radial, directional);
		split.seekLayers = 1 << 0;
		ShieldMinion shield = _minions[3].GetComponent<ShieldMinion>();
		shield.leftShield = Child(shield.gameObject, "LeftShield", 0, 20);
		shield.rightShield = Child(shield.gameObject, "RightShield", 0, -20);
		Child(shield.leftShield, "Arm", 0, 10).AddComponent<BoxCollider>().size = new Vector3(8, 30, 40);
		Child(shield.rightShield, "Arm", 0, -10).AddComponent<BoxCollider>().size = new Vector3(8, 30, 40);

		_scrap = Pickup("Scrap", typeof(Scrap));
		_health = Pickup("Health", typeof(Health));
		_wreckage = Prefab("MothershipWreckage");
		_wreckage.AddComponent<MothershipWreckage>();
		for (int i = 0; i < 4; i++) Art(Child(_wreckage, "Part" + (i + 1), i % 2 == 0 ? -50 : 50, i < 2 ? 60 : -60), "wreckage-" + (i + 1), 80, 100);
		_basicHero = BasicHero();
	}

	/// <summary>A basic hero: body, animated sprite, and the "Cannon" facing the ship that carries
	/// its directives and laser (a shot every smallLaserFireRate seconds), with its mine, shield and
	/// missile. The final form and the final boss (HeroPrefabs.cs) are built the same way.</summary>
	static GameObject BasicHero()
	{
		GameObject shot = _shot = Prefab("HeroLaser");
		shot.layer = Layer("HeroProjectile");
		HeroSingleShot single = shot.AddComponent<HeroSingleShot>();
		single._shotClip = Clip("Hero Laser");
		single._blowupClip = Clip("Hero Laser Hit");
		single._explodeEffect = _explosion;
		single._damagable = Damage<Damagable>(shot, Damagable.COLLISION_TYPE.SMALL_LASER, 1, "Hero Laser Hit");
		shot.AddComponent<Rigidbody>().drag = 2;
		// Pushed along its forward to 300 units a second (the drag holds it there).
		shot.AddComponent<ConstantForce>().relativeForce = new Vector3(0, 0, 600);
		shot.AddComponent<SphereCollider>().radius = 8;
		shot.AddComponent<EffectTime>().playDuration = 5;
		Art(shot, "laser", 16, 4);
		return BasicHero<BasicHeroDirectives, CenterDoubleShot>("BasicHero", MinePrefab<Mine>("HeroMine"),
			ShieldPrefab<Shield>("HeroShield", Damagable.COLLISION_TYPE.SHIP), MissilePrefab<HeroMissile>("HeroMissile", Damagable.COLLISION_TYPE.BULLET));
	}

	static GameObject BasicHero<TPack, TLaser>(string name, GameObject mine, GameObject shield, GameObject missile)
		where TPack : BasicHeroDirectives where TLaser : LaserProjectile
	{
		HeroVehicle vehicle = HeroBody(name, "Basic", 250, 120, 100);
		vehicle.missileProjectile = missile;
		GameObject cannon = Child(vehicle.gameObject, "Cannon", -70, 0);
		cannon.transform.localRotation = Quaternion.Euler(0, 180, 0);
		vehicle.muzzlePoint = cannon;
		TLaser laser = cannon.AddComponent<TLaser>();
		laser._muzzlePoint = cannon.transform;
		laser._projectilePrefab = _shot;
		TPack pack = cannon.AddComponent<TPack>();
		pack.minePrefab = mine;
		pack.shieldPrefab = shield;
		pack.missileProjectile = missile;
		pack.projectile = _shot;
		return vehicle.gameObject;
	}

	/// <summary>A hero's body: health, a kinematic box, and the "Sprite" with the prefix's move clips.</summary>
	static HeroVehicle HeroBody(string name, string prefix, float health, int width, int height)
	{
		GameObject hero = Prefab(name);
		HeroVehicle vehicle = hero.AddComponent<HeroVehicle>();
		vehicle.animationPrefix = prefix;
		vehicle.explosionPrefab = _explosion;
		vehicle._spawnClip = Clip("Hero Spawn");
		Damage<Damagable>(hero, Damagable.COLLISION_TYPE.SHIP, health, "Hero Death");
		hero.AddComponent<Rigidbody>().isKinematic = true;
		hero.AddComponent<BoxCollider>().size = new Vector3(width, height, 100);
		exSpriteAnimation anim = Art(Child(hero, "Sprite"), prefix.ToLower() + "-hero", width, height).gameObject.AddComponent<exSpriteAnimation>();
		foreach (string clip in new[] { "Stop", "MoveUp", "MoveDown" }) anim.AddClip(prefix + clip, 0.5f, true);
		return vehicle;
	}

	/// <summary>A hero missile (HeroMissile, or HeroTeleportMissile) that hits as the collision type.</summary>
	static GameObject MissilePrefab<T>(string name, Damagable.COLLISION_TYPE type) where T : Deployable
	{
		GameObject missile = Prefab(name);
		missile.layer = Layer("HeroProjectile");
		HeroMissile hm = missile.AddComponent<T>() as HeroMissile;
		if (hm != null)
		{
			hm._fireClip = Clip("Hero Missile");
			hm.missileEffectPrefab = _explosion;
			hm.missileExplosionPrefab = _explosion;
		}
		Damage<Damagable>(missile, type, 1, "Missile Explode").outDamageAmount = 20;
		missile.AddComponent<Rigidbody>();
		missile.AddComponent<SphereCollider>().radius = 12;
		Art(Child(missile, "Sprite"), "missile", 24, 12).gameObject.AddComponent<MissileSprite>();
		return missile;
	}

	static GameObject MinePrefab<T>(string name) where T : Mine
	{
		GameObject mine = Prefab(name);
		mine.layer = Layer("HeroMine");
		T m = mine.AddComponent<T>();
		m._deployClip = Clip("Mine Deploy");
		m._DestroyClip = Clip("Mine Explode");
		m._grabClip = Clip("Mine Grab");
		m.explosionPrefab = _explosion;
		mine.AddComponent<Rigidbody>();
		mine.AddComponent<SphereCollider>().radius = 15;
		Art(Child(mine, "Sprite"), "mine", 30, 30).gameObject.AddComponent<MineSprite>();
		return mine;
	}

	static GameObject ShieldPrefab<T>(string name, Damagable.COLLISION_TYPE type) where T : Shield
	{
		GameObject shield = Prefab(name);
		shield.layer = Layer("HeroShield");
		shield.AddComponent<T>();
		Damage<Damagable>(shield, type, 100, "Shield Break");
		shield.AddComponent<Rigidbody>().isKinematic = true;
		shield.AddComponent<BoxCollider>().size = new Vector3(20, 110, 100);
		Art(Child(shield, "Sprite"), "shield", 20, 110);
		return shield;
	}

	/// <summary>A minion of one type: body (collider on once launched), hit-count health, and a
	/// "Sprite" child that tells it when it leaves the screen.</summary>
	static MinionPhysicsVehicle Minion(string name, Type type, DebrisParticleEffect radial, DebrisParticleEffect directional)
	{
		GameObject go = Prefab(name);
		go.layer = Layer("Minion");
		MinionPhysicsVehicle minion = go.AddComponent<MinionPhysicsVehicle>();
		minion.maxSpeed = 600;
		minion.explosionPrefab = _explosion;
		minion._launchEffect = Clip("Minion Launch");
		minion._flyEffect = Clip("Minion Fly");
		minion._debrisPrefabRadial = radial;
		minion._debrisPrefabDirectional = directional;
		Damage<DamagableHitCount>(go, Damagable.COLLISION_TYPE.MINION, 1, "Minion Death");
		go.AddComponent<Rigidbody>();
		SphereCollider body = go.AddComponent<SphereCollider>();
		body.radius = 16;
		body.enabled = false;
		GameObject sprite = Art(Child(go, "Sprite"), "nes-minion-" + name.ToLower() + "-lvl1", 32, 32).gameObject;
		sprite.AddComponent<MinionSprite>();
		// The scientist's teleport plays these on the minions it carries.
		exSpriteAnimation anim = sprite.AddComponent<exSpriteAnimation>();
		anim.AddClip("MinionTeleportOut", 0.3f);
		anim.AddClip("MinionTeleportIn", 0.3f);
		go.AddComponent(type);
		return minion;
	}

	static DebrisParticleEffect Debris(string name)
	{
		GameObject go = Prefab(name);
		ParticleSystem particles = go.AddComponent<ParticleSystem>();
		particles.duration = 0.2f;
		particles.startLifetime = 0.5f;
		return go.AddComponent<DebrisParticleEffect>();
	}

	/// <summary>Scrap or health: a trigger that only minions touch (layer Ignore Raycast).</summary>
	static GameObject Pickup(string name, Type type)
	{
		GameObject go = Prefab(name);
		go.layer = 2;
		Art(go, name.ToLower(), 20, 20);
		SphereCollider trigger = go.AddComponent<SphereCollider>();
		trigger.radius = 15;
		trigger.isTrigger = true;
		go.AddComponent(type);
		return go;
	}

	static T Damage<T>(GameObject go, Damagable.COLLISION_TYPE type, float health, string destroySound) where T : Damagable
	{
		T damagable = go.AddComponent<T>();
		damagable.collisionType = type;
		damagable.maxHealth = damagable.currentHealth = health;
		damagable.colors = new Color32[] { new Color32(255, 255, 255, 255), new Color32(255, 128, 0, 255) };
		damagable._destroySound = Clip(destroySound);
		return damagable;
	}

	/// <summary>A blank sprite of the battle atlas (the element is added on first use).</summary>
	static exSprite Art(GameObject go, string element, int width, int height)
	{
		exSprite sprite = go.AddComponent<exSprite>();
		int index = _art.GetIndexByName(element);
		sprite.SetSprite(_art, index >= 0 ? index : _art.AddElement(element, width, height));
		return sprite;
	}

	static AudioClip Clip(string name)
	{
		return new AudioClip { name = name, length = 1 };
	}

	/// <summary>The battle as `show` prints it: ship, ports, hero, the hero's deployables and
	/// missiles, pickups and the HUD's bars.</summary>
	public static void ShowBattle()
	{
		GameObject ship = GameObject.Find("Mothership");
		if (ship != null)
		{
			Damagable health = ship.GetComponent<Damagable>();
			MothershipVehicle vehicle = ship.GetComponent<MothershipVehicle>();
			int panels = 0;
			foreach (GameObject panel in vehicle.damageObjects) panels += panel != null && panel.activeSelf ? 1 : 0;
			Console.WriteLine("ship: health " + F(health.Health) + "/" + F(health.MaxHealth) + ", scrap " + F(vehicle.GetScrap()) + ", at " + Where(ship.transform.position) + ", damage panels " + panels);
			for (int i = 0; i < vehicle.ports.Length; i++)
			{
				MinionPhysicsVehicle minion = vehicle.ports[i] != null ? vehicle.ports[i].portedMinion : null;
				MinionTypeBase type = minion != null ? minion.GetComponent<MinionTypeBase>() : null;
				Console.WriteLine("port " + i + ": " + (vehicle.ports[i] == null ? "gone" : type == null ? "reloading"
					: type.levelDetails.title + " (" + type.GetType().Name + ") ready, " + (minion.online ? "on" : "off")));
			}
		}
		foreach (HeroVehicle hero in UnityEngine.Object.FindObjectsOfType<HeroVehicle>())
		{
			Console.WriteLine("hero " + hero.name + ": health " + F(hero.GetDamagable().Health) + "/" + F(hero.GetDamagable().MaxHealth) + ", at " + Where(hero.transform.position));
		}
		foreach (Deployable thing in UnityEngine.Object.FindObjectsOfType<Deployable>())
		{
			Console.WriteLine(thing.GetType().Name + " at " + Where(thing.transform.position));
		}
		foreach (Scrap scrap in UnityEngine.Object.FindObjectsOfType<Scrap>())
		{
			Console.WriteLine("scrap at " + Where(scrap.transform.position));
		}
		foreach (Health pickup in UnityEngine.Object.FindObjectsOfType<Health>())
		{
			Console.WriteLine("health pickup at " + Where(pickup.transform.position));
		}
		GamePlayHUD hud = UnityEngine.Object.FindObjectOfType<GamePlayHUD>();
		if (hud != null)
		{
			Console.WriteLine("hud: ship bar " + hud._mothershipHealthBar.width + ", hero bar " + (hud._heroHealthBar.enabled ? hud._heroHealthBar.width : 0) + "/" + hud._heroHealthBarBg.width);
		}
		ShowOtherHeroes();
		ShowStory();
		ShowInGameMenu();
	}

	static string Where(Vector3 p)
	{
		return "(" + Mathf.Round(p.x) + ", " + Mathf.Round(p.y) + ")";
	}

	static string F(float f)
	{
		return Math.Round(f, 2).ToString(System.Globalization.CultureInfo.InvariantCulture);
	}
}
