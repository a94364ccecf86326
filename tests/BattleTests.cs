/*
 * Battle scenarios on basic_1, each on its own Host in a using block so Dispose stops the server
 * even when an assert fails. Each test moves the game on with Host commands (waits, taps, and
 * drags built by Drag and FireAt), then reads the result from scene objects, Damagable callbacks,
 * Messenger events and the server. Messenger listeners are removed before the asserts, so a
 * failing check leaves none registered.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

public class BattleTests {
	[Fact]
	public void MissionStartTurnsTheStoryPagesThenTheFirstHeroDrivesOnAndTheHUDShowsIt() {
		// Two seconds let the first story page show, and a tap plus a second turns to the next
		// page; no hero exists until StartBattle has tapped through the rest.
		using (Host host = new Host("Encounter", "basic_1")) {
			host.Run("wait 2");
			Assert.Equal("Cadet Rex", Host.Find<UILabel>("StoryTeller").text);
			Assert.Equal("Stop right there, villain!", Host.Find<UILabel>("StoryMessage").text);
			Assert.Equal("portrait-01", Host.Find<UISprite>("StoryPortrait").spriteName);
			host.Run("tap StoryManager", "wait 1");
			Assert.Equal("(Here we go.)", Host.Find<UILabel>("StoryMessage").text);
			Assert.Equal("portrait-02", Host.Find<UISprite>("StoryPortrait").spriteName);
			Assert.Null(Host.Hero);
			host.StartBattle();
			Assert.Equal("Cadet Rex", Host.Hero.name);
			Assert.Equal("Cadet Rex", Host.Find<UILabel>("HeroName").text);
			Assert.Equal("x3", Host.Find<UILabel>("HeroLives").text);
			// Precision 0 rounds both sides to whole units before comparing, so an x of 349.6 or
			// 350.4 still passes.
			Assert.Equal(350f, Host.Hero.transform.position.x, 0);
		}
	}

	[Fact]
	public void ADragFromAPortsMinionLaunchesItAlongThePathAndThePortReloads() {
		using (Host host = new Host("Encounter", "basic_1")) {
			host.StartBattle();
			int fired = 0;
			Callback onFired = () => fired++;
			Messenger.AddListener("OnMinionFired", onFired);
			Port port = Host.Ship.ports[1];
			MinionPhysicsVehicle minion = port.portedMinion;
			// Host.Drag turns this 600-unit pull to the right into six points 100 apart after the
			// start.
			host.Drag(minion.transform.position, minion.transform.position + new Vector3(600, 0, 0));
			Messenger.RemoveListener("OnMinionFired", onFired);

			Assert.Equal(1, fired);
			Assert.Null(port.portedMinion);
			Assert.True(minion.FollowPath);
			host.Run("wait 0.2");
			Assert.True(minion.transform.position.x > -170f);
			host.Run("wait 2");
			// UnityEngine.Object's bool conversion is false once the minion is destroyed, so this
			// needs it gone within 2.2 s of launch and the port reloaded by then.
			Assert.False(minion);
			Assert.NotNull(port.portedMinion);
		}
	}

	[Fact]
	public void AMinionFliesEachSegmentAtTheSpeedItWasDrawnUpToItsMaxSpeed() {
		using (Host host = new Host("Encounter", "basic_1")) {
			host.StartBattle();
			MinionPhysicsVehicle slow = Host.Ship.ports[0].portedMinion, fast = Host.Ship.ports[2].portedMinion;
			// 10 units a frame (30 frames a second): the points 20 apart are kept, 300 units a second
			// (the minion's push toward each point adds a fiftieth).
			string command = "drag";
			for (int i = 0; i <= 30; i++) {
				command += " " + (slow.transform.position.x + 10 * i) + " " + slow.transform.position.y;
			}
			host.Run(command, "wait 0.1");
			Assert.InRange(slow.GetComponent<Rigidbody>().velocity.magnitude, 280f, 320f);
			host.Drag(fast.transform.position, fast.transform.position + new Vector3(600, 0, 0));
			host.Run("wait 0.1");
			// Host.Drag moves 100 units a step here, ten times the slow path's spacing; the check
			// expects the speed held at maxSpeed, with up to 5% above it allowed.
			Assert.InRange(fast.GetComponent<Rigidbody>().velocity.magnitude, fast.maxSpeed, fast.maxSpeed * 1.05f);
		}
	}

	[Fact]
	public void ADragOnTheShipsBodyMovesItAlongY() {
		using (Host host = new Host("Encounter", "basic_1")) {
			host.StartBattle();
			// The drag starts on the ship's body rather than on a minion and moves only in y, so x
			// must stay exactly -400 while y passes half of the 60-unit drag.
			host.Drag(new Vector3(-400, 0, 0), new Vector3(-400, 60, 0));
			Assert.Equal(-400f, Host.Ship.transform.position.x);
			Assert.True(Host.Ship.transform.position.y > 30f);
		}
	}

	[Fact]
	public void TheBasicHeroMovesLanesAndItsLaserMissileAndMinesDamageTheShipAndTheHUDFollows() {
		using (Host host = new Host("Encounter", "basic_1")) {
			host.StartBattle();
			Damagable ship = Host.Ship.GetComponent<Damagable>();
			List<float> hits = new List<float>();
			ship.DamageCallback.Add(hits.Add);
			HashSet<float> lanes = new HashSet<float>();
			host.Watch(20, () => lanes.Add(Host.Hero.transform.position.y));
			// The laser's small_projectile_damage, a missile's and a mine's.
			Assert.Contains(5f, hits);
			Assert.Contains(20f, hits);
			Assert.Contains(100f, hits);
			Assert.True(lanes.Count > 1);
			// The bar is 300 wide at full health and shrinks by the floored ratio: Health 212.5 of
			// MaxHealth 300 gives 212.
			Assert.Equal(Mathf.FloorToInt(300 * ship.Health / ship.MaxHealth), Host.Find<UISprite>("ShipHealthBar").width);
			Assert.Contains(Host.Ship.damageObjects, d => d.activeSelf);
			Assert.NotEmpty(Object.FindObjectsOfType<Shield>());
		}
	}

	[Fact]
	public void MinionsKillTheHeroScrapIsCollectedTheMetricsArePostedAndTheUpgraderIsAskedFor() {
		using (Host host = new Host("Encounter", "basic_1")) {
			host.StartBattle();
			bool dialog = false;
			Callback<MissionManager.PostBattleMessage> onDialog = m => dialog = m.heroName == "Cadet Rex";
			Messenger.AddListener<MissionManager.PostBattleMessage>("OnUpgradeDialog", onDialog);
			// A laser shot a minion blows up explodes where it is, once (not again at the origin).
			List<EffectTime> stray = new List<EffectTime>();
			// KillHero runs the look after every 0.1 s step, so an EffectTime at the origin at any
			// sample is caught; Vector3 == matches when the squared distance is under 1e-10.
			Assert.True(host.KillHero(40, () => stray.AddRange(System.Array.FindAll(Object.FindObjectsOfType<EffectTime>(), e => e.transform.position == Vector3.zero))));
			Assert.Empty(stray);
			host.Run("wait 0.7");
			Scrap[] scrap = Object.FindObjectsOfType<Scrap>();
			Assert.InRange(scrap.Length, 2, 4);
			Health pickup = Object.FindObjectOfType<Health>();
			List<float> heals = new List<float>();
			Host.Ship.GetComponent<Damagable>().HealCallback.Add(heals.Add);
			// FireAt drags only from ports holding a minion at that moment, so a later piece need
			// not get one.
			foreach (Component piece in new List<Component>(scrap) { pickup }) {
				host.FireAt(piece.transform.position);
			}
			host.Run("wait 6");
			Messenger.RemoveListener<MissionManager.PostBattleMessage>("OnUpgradeDialog", onDialog);

			Assert.True(Host.Ship.GetScrap() > 0);
			Assert.False(pickup);
			Assert.Equal(new[] { 10f }, heals);
			Assert.Equal(Host.Ship.GetScrap().ToString(), Host.Find<UILabel>("ScrapCount").text);
			Assert.Contains(host.Server.Metrics, m => m["hero_name"] == "Cadet Rex");
			Assert.True(dialog);
		}
	}
}
