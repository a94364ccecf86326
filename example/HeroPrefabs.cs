// The encounter level's other heroes: the juggernaut and scientist prefabs, the final form of each
// type (a bossBattle hero is built from it), the final boss (MIXED), and the asteroid field that an
// asteroidBattle hero turns on. Each is built once from the game's classes with the parts their code
// finds. The juggernaut and scientist face the ship: their root is turned half round y, so their
// right (the triple shot's and the EMP missile's direction) is world -x and local +x is in front.
// Their arms hang under an "Arms" holder that keeps the world's turn, so the joints turn in the
// world plane.
using System;
using UnityEngine;

public static partial class Levels
{
	static GameObject _juggernaut, _scientist, _basicFinal, _juggernautFinal, _scientistFinal, _finalBoss;
	static Asteroid _debris;

	static partial void AddOtherHeroes(MissionManager manager)
	{
		if (!_juggernaut)
		{
			OtherHeroPrefabs();
		}
		manager.juggernautHeroPrefab = _juggernaut;
		manager.scientistHeroPrefab = _scientist;
		manager.basicHeroFinalPrefab = _basicFinal;
		manager.juggernautHeroFinalPrefab = _juggernautFinal;
		manager.scientistHeroFinalPrefab = _scientistFinal;
		manager.finalBossPrefab = _finalBoss;
		// Debris drifts in from the right, over the screen's height.
		AsteroidField field = Root("AsteroidField", 700, 0).AddComponent<AsteroidField>();
		field.asteroidPrefab = _debris;
		manager.asteroids = new[] { field };
	}

	static void OtherHeroPrefabs()
	{
		GameObject laserMissile = Prefab("LaserMissile");
		LaserMissile charge = laserMissile.AddComponent<LaserMissile>();
		charge.lineMaterial = new Material(Shader.Find("ChargeLaser"));
		charge.chargeAnimationPrefab = Effect("ChargeLaserCharge", "ChargeLaserCharging", "ChargeLaserFiring");
		charge.chargeExplosionPrefab = Effect("ChargeLaserExplosion", "ChargeLaserSmallExplosionAnimation", "ChargeLaserExplosionAnimation");
		charge.msAnimationTextures = new Texture2D[7];
		for (int i = 0; i < 7; i++) charge.msAnimationTextures[i] = new Texture2D(64, 64) { name = "charge-laser-" + i };
		charge.latestAnimationTextures = charge.msAnimationTextures;

		// A turret mine: shot by minions (TOOL), it fires the hero's laser at the ship.
		GameObject turret = Prefab("TurretMine");
		turret.layer = Layer("HeroMine");
		turret.AddComponent<TurretMine>();
		Damage<Damagable>(turret, Damagable.COLLISION_TYPE.TOOL, 50, "Mine Explode");
		turret.AddComponent<Rigidbody>().isKinematic = true;
		turret.AddComponent<SphereCollider>().radius = 15;
		Art(turret, "turret-mine", 30, 30);
		TargetedShot gun = turret.AddComponent<TargetedShot>();
		gun._muzzlePoint = turret.transform;
		gun._projectilePrefab = _shot;

		GameObject grabby = MinePrefab<GrabbyMine>("GrabbyMine");
		grabby.AddComponent<ArmManager>();
		grabby.GetComponent<GrabbyMine>().arm = Arm<CrazyArm>(grabby, "Arm", 0, 0, -90);

		// A gravity mine pulls the minions that come into its field once it is in place.
		GameObject gravity = MinePrefab<GravityMine>("GravityMine");
		Clips(gravity.transform.Find("Sprite").gameObject.AddComponent<exSpriteAnimation>(), -1, "GravityFieldAnimation");
		GameObject field = Child(gravity, "Gravity");
		field.layer = 2;
		field.AddComponent<Gravity>().gravityType = Gravity.GRAVITY_TYPE.PULL;
		SphereCollider pull = field.AddComponent<SphereCollider>();
		pull.radius = 150;
		pull.isTrigger = true;

		GameObject emp = MissilePrefab<HeroMissile>("EmpMissile", Damagable.COLLISION_TYPE.DISABLE);
		GameObject reflect = ShieldPrefab<Shield>("ReflectShield", Damagable.COLLISION_TYPE.REFLECT);
		GameObject bouncy = ShieldPrefab<BouncyShield>("BouncyShield", Damagable.COLLISION_TYPE.SHIP);
		GameObject teleport = MissilePrefab<HeroTeleportMissile>("TeleportMissile", Damagable.COLLISION_TYPE.BULLET);
		teleport.GetComponent<HeroTeleportMissile>().missileExplosionPrefab = _explosion;
		exSpriteAnimation flight = teleport.transform.Find("Sprite").gameObject.AddComponent<exSpriteAnimation>();
		Clips(flight, -0.5f, "TeleportMissile");
		Clips(flight, 0.3f, "TeleportMissileOut", "TeleportMissileIn");

		_juggernaut = Juggernaut(laserMissile, turret, grabby);
		// The glitch form: no triple shot, no arms.
		_juggernautFinal = FacingHero("JuggernautHeroFinal", "Juggernaut").gameObject;
		ChargeLaser(_juggernautFinal.AddComponent<JuggernautGlitchDirectives>(), laserMissile, turret);
		Bullethell(_juggernautFinal);
		_scientist = Scientist("ScientistHero", gravity, emp, reflect);
		_scientistFinal = Scientist("ScientistHeroFinal", gravity, emp, reflect);
		Bullethell(_scientistFinal);
		_basicFinal = BasicHero<BasicGlitchDirectives, AngledReflectShot>("BasicHeroFinal", MinePrefab<Mine>("HeroMine"), bouncy, teleport);
		Bullethell(_basicFinal);

		// The final boss: the glitch pack first (it holds MOVE and sends out its arm on DEPLOY MINE),
		// the scientist's pack without its beam, the basic glitch pack on the cannon, the
		// juggernaut glitch pack (charge laser, turret mines).
		_finalBoss = BasicHero<BasicGlitchDirectives, CenterDoubleShot>("FinalBoss", grabby, bouncy, teleport);
		_finalBoss.AddComponent<GlitchDirectives>();
		ScienceHeroDirectives science = _finalBoss.AddComponent<ScienceHeroDirectives>();
		science.minePrefab = gravity;
		science.shieldPrefab = reflect;
		science.PrimaryDirectivePack = false;
		ChargeLaser(Child(_finalBoss, "Charger").AddComponent<JuggernautGlitchDirectives>(), laserMissile, turret);
		GameObject arms = Child(_finalBoss, "Arms", -70, 0);
		arms.AddComponent<ArmManager>();
		Arm<IKTest>(arms, "Arm", 0, 50, 90);
		GameObject split = Prefab("SplitMissile");
		split.AddComponent<SplitMissile>();
		_finalBoss.AddComponent<SplitShooter>().splitPrefab = split;
		Bullethell(_finalBoss);
		Clips(Anim(_finalBoss), 0.3f, "ScientistTeleportOut", "ScientistTeleportIn");

		_debris = Prefab("Asteroid").AddComponent<Asteroid>();
		Art(_debris.gameObject, "asteroid", 48, 48);
	}

	/// <summary>A juggernaut: the charge laser from its "Muzzle", turret mines, the triple shot, two
	/// arms, and a second pack (no laser of its own) that lays grabby mines on DEPLOY MINE.</summary>
	static GameObject Juggernaut(GameObject laserMissile, GameObject turret, GameObject grabby)
	{
		HeroVehicle vehicle = FacingHero("JuggernautHero", "Juggernaut");
		ChargeLaser(vehicle.gameObject.AddComponent<JuggernautHeroDirectives>(), laserMissile, turret);
		AngledTripleShot laser = vehicle.gameObject.AddComponent<AngledTripleShot>();
		laser._muzzlePoint = vehicle.muzzlePoint.transform;
		laser._projectilePrefab = _shot;
		// Made under the turned root, the holder keeps the world's turn.
		GameObject arms = Child(vehicle.gameObject, "Arms", 70, 0);
		arms.AddComponent<ArmManager>();
		Arm<IKTest>(arms, "ArmUp", 0, 45, 90);
		Arm<IKTest>(arms, "ArmDown", 0, -45, 90);
		BasicHeroDirectives mines = Child(vehicle.gameObject, "Mines").AddComponent<BasicHeroDirectives>();
		mines.minePrefab = grabby;
		mines.PrimaryDirectivePack = false;
		return vehicle.gameObject;
	}

	static void ChargeLaser(JuggernautHeroDirectives pack, GameObject laserMissile, GameObject turret)
	{
		pack.laserMissilePrefab = laserMissile;
		pack.turretMinePrefab = turret;
		pack.chargeLaserBuildup = Clip("ChargeLaserBuildup");
		pack.chargeLaserHitMothership = Clip("ChargeLaserHitMothership");
	}

	/// <summary>A scientist: the energy beam from its "Muzzle" (started before the pack, whose Start
	/// hands the beam its target) and its pack (gravity mines, EMP missile, reflect shield, teleport).</summary>
	static GameObject Scientist(string name, GameObject gravity, GameObject emp, GameObject reflect)
	{
		HeroVehicle vehicle = FacingHero(name, "Scientist");
		Clips(Anim(vehicle.gameObject), 0.3f, "ScientistTeleportOut", "ScientistTeleportIn");
		TargetedEnergyShot beam = vehicle.gameObject.AddComponent<TargetedEnergyShot>();
		beam._muzzlePoint = vehicle.muzzlePoint.transform;
		beam.hitLayers = 1 << Layer("Minion");
		beam.laserMat = new Material(Shader.Find("EnergyBeam"));
		beam.laserTracerMat = new Material(Shader.Find("EnergyTracer"));
		beam.muzzleFlash = Effect("MuzzleFlash");
		beam.mothershipImpactPrefab = beam.minionImpactPrefab = Effect("BeamImpact");
		ScienceHeroDirectives pack = vehicle.gameObject.AddComponent<ScienceHeroDirectives>();
		pack.minePrefab = gravity;
		pack.missileProjectile = emp;
		pack.shieldPrefab = reflect;
		pack.projectile = _shot;
		return vehicle.gameObject;
	}

	static HeroVehicle FacingHero(string name, string prefix)
	{
		HeroVehicle vehicle = HeroBody(name, prefix, 400, 140, 120);
		vehicle.transform.rotation = Quaternion.Euler(0, 180, 0);
		vehicle.muzzlePoint = Child(vehicle.gameObject, "Muzzle", 80, 0);
		return vehicle;
	}

	/// <summary>A grabber arm (IKTest or CrazyArm) at x, y of its holder, whose ArmManager wakes
	/// first, pointing angle degrees from the holder's +y: two joints with a bone each, the magnet
	/// at the end (the effector), the grabber's sensor around its reach and the idle target there.
	/// Its sensors are on layer Ignore Raycast, which only minions touch.</summary>
	static T Arm<T>(GameObject holder, string name, float x, float y, float angle) where T : IKTest
	{
		GameObject go = Child(holder, name, x, y);
		go.layer = 2;
		T arm = go.AddComponent<T>();
		GameObject end = go;
		for (int i = 0; i < 2; i++)
		{
			GameObject joint = Child(end, "Joint" + (i + 1), 0, i * 80);
			joint.AddComponent<Joint>().jointIndex = i;
			end = Child(joint, "Bone" + (i + 1));
			end.AddComponent<Bone>();
			Art(end, "arm-bone", 16, 80);
		}
		GameObject magnet = Child(end, "END", 0, 80);
		magnet.AddComponent<Magnet>();
		SphereCollider grip = magnet.AddComponent<SphereCollider>();
		grip.radius = 24;
		grip.isTrigger = true;
		Art(magnet, "arm-magnet", 40, 40);
		arm.m_Effector = magnet.transform;
		// Turned once the chain is built (a child made under a turned parent keeps its world turn).
		go.transform.Find("Joint1").localRotation = Quaternion.Euler(0, 0, angle);
		Vector3 reach = Quaternion.Euler(0, 0, angle) * new Vector3(0, 160, 0);
		arm.idleTarget = Child(go, "Idle", reach.x, reach.y).transform;
		GameObject sensor = Child(go, "Grabber", reach.x, reach.y);
		arm._armGrabber = sensor.AddComponent<ArmGrabber>();
		SphereCollider near = sensor.AddComponent<SphereCollider>();
		near.radius = 120;
		near.isTrigger = true;
		return arm;
	}

	/// <summary>An effect prefab with a sprite: with looping clips, or else gone after a moment.</summary>
	static GameObject Effect(string name, params string[] clips)
	{
		GameObject go = Prefab(name);
		Art(go, name.ToLower(), 32, 32);
		if (clips.Length > 0) Clips(go.AddComponent<exSpriteAnimation>(), -0.5f, clips);
		else go.AddComponent<EffectTime>().playDuration = 0.3f;
		return go;
	}

	/// <summary>Clips of a length; a negative length loops.</summary>
	static void Clips(exSpriteAnimation anim, float length, params string[] clips)
	{
		foreach (string clip in clips) anim.AddClip(clip, Mathf.Abs(length), length < 0);
	}

	static exSpriteAnimation Anim(GameObject go)
	{
		return go.transform.Find("Sprite").GetComponent<exSpriteAnimation>();
	}

	/// <summary>The move clips a bossBattle hero plays (prefix + "Bullethell" + move).</summary>
	static void Bullethell(GameObject hero)
	{
		string prefix = hero.GetComponent<HeroVehicle>().animationPrefix + "Bullethell";
		Clips(Anim(hero), -0.5f, prefix + "Stop", prefix + "MoveUp", prefix + "MoveDown");
	}

	/// <summary>What `show` adds for these heroes: the ports' state, each hero's clip, the arms, the
	/// shots in flight, the charge laser and the minion it holds, the shields' health, the teleport
	/// missile's node, the asteroids.</summary>
	static partial void ShowOtherHeroes()
	{
		MothershipVehicle ship = UnityEngine.Object.FindObjectOfType<MothershipVehicle>();
		if (ship != null && ship.portStatus != MothershipVehicle.PortStatus.ON)
		{
			Console.WriteLine("ports: " + ship.portStatus);
		}
		foreach (HeroVehicle hero in UnityEngine.Object.FindObjectsOfType<HeroVehicle>())
		{
			exSpriteAnimation anim = hero.GetAnimation();
			exSpriteAnimClip clip = anim != null ? anim.animations.Find(c => anim.IsPlaying(c.name)) : null;
			Console.WriteLine("hero " + hero.name + " plays " + (clip != null ? clip.name : "nothing") + (hero.effectivelyDead ? ", dead" : string.Empty));
		}
		foreach (IKTest arm in UnityEngine.Object.FindObjectsOfType<IKTest>())
		{
			bool moving = false, collapsed = false;
			foreach (Bone bone in arm.GetComponentsInChildren<Bone>())
			{
				moving |= !bone.IsFinished();
				collapsed |= bone.IsCollapsed();
			}
			Transform held = arm.GetCapturedTarget();
			Console.WriteLine("arm " + arm.transform.root.name + "/" + arm.name + ": " + (moving ? "moving" : collapsed ? "in" : "out")
				+ " at " + Where(arm.m_Effector.position) + (held != null ? ", holding " + held.name : string.Empty));
		}
		int shots = UnityEngine.Object.FindObjectsOfType<HeroSingleShot>().Length;
		if (shots > 0)
		{
			Console.WriteLine("hero shots in flight: " + shots);
		}
		foreach (LaserMissile laser in UnityEngine.Object.FindObjectsOfType<LaserMissile>())
		{
			Console.WriteLine("charge laser: " + (laser.IsBusy() ? "busy" : "idle"));
		}
		foreach (MinionPhysicsVehicle minion in UnityEngine.Object.FindObjectsOfType<MinionPhysicsVehicle>())
		{
			if (minion.GetComponentInChildren<exSprite>().color == MinionPhysicsVehicle.LASER_COLOR)
			{
				Console.WriteLine("minion " + minion.name + " frozen in the beam at " + Where(minion.transform.position));
			}
		}
		foreach (Shield shield in UnityEngine.Object.FindObjectsOfType<Shield>())
		{
			Damagable health = shield.GetComponent<Damagable>();
			Console.WriteLine(shield.GetType().Name + " (" + health.collisionType + "): health " + F(health.Health) + "/" + F(health.MaxHealth));
		}
		foreach (HeroTeleportMissile missile in UnityEngine.Object.FindObjectsOfType<HeroTeleportMissile>())
		{
			Console.WriteLine("teleport missile on " + (missile._node != null ? missile._node.name : "no node"));
		}
		foreach (AsteroidField field in UnityEngine.Object.FindObjectsOfType<AsteroidField>())
		{
			Asteroid[] rocks = field.GetComponentsInChildren<Asteroid>();
			if (field.deployDebris || rocks.Length > 0)
			{
				Console.WriteLine("asteroids: " + rocks.Length + (field.deployDebris ? ", debris on" : ", debris off")
					+ (rocks.Length > 0 ? ", first at " + Where(rocks[0].transform.position) : string.Empty));
			}
		}
	}
}
