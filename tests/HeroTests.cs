/*
 * Hero-specific behaviour in several encounters, plus the spatial node search. Most tests run the
 * battle through Host.Watch and OR each observation into a flag, so a behaviour seen at any 0.1 s
 * sample counts even if it is over by the end. A few drag a minion along a drawn path past a
 * hero's device and check how it comes out.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

public class HeroTests {
	[Fact]
	public void TheJuggernautChargesItsLaserPlacesFiringTurretMinesAndSendsOutItsArms() {
		using (Host host = new Host("Encounter", "juggernaut_1")) {
			host.StartBattle();
			// A minion that passes through an arm's grabber sensor and out again is let go.
			ArmGrabber grabber = Object.FindObjectOfType<ArmGrabber>();
			MinionPhysicsVehicle minion = Host.Ship.ports[0].portedMinion;
			// The path passes 60 left of and 90 above the grabber, then runs 300 further left,
			// taking the minion into the sensor and out again.
			Vector3 by = grabber.transform.position + new Vector3(-60, 90, 0);
			host.Drag(minion.transform.position, by, by - new Vector3(300, 0, 0));
			bool sensed = false;
			host.Watch(1, () => sensed |= grabber.GetCurrentTarget() == minion.transform);
			// The grabber must have targeted the minion at some sample, the minion must still
			// exist, and afterwards the grabber holds no target.
			Assert.True(sensed && minion);
			Assert.Null(grabber.GetCurrentTarget());

			bool charged = false, armsOut = false;
			List<float> hits = new List<float>();
			Host.Ship.GetComponent<Damagable>().DamageCallback.Add(hits.Add);
			host.Watch(30, () => {
				LaserMissile laser = Object.FindObjectOfType<LaserMissile>();
				charged |= laser != null && laser.IsBusy();
				armsOut |= System.Array.Exists(Object.FindObjectsOfType<IKTest>(), a => !a.IsRetracted());
			});
			Assert.True(charged);
			Assert.True(armsOut);
			// turret_mine_proj_damage: only a turret mine's shot deals 4.
			Assert.Contains(4f, hits);
		}
	}

	[Fact]
	public void TheScientistTeleportsFromANearMinionLaysGravityMinesAndItsEmpStopsThePorts() {
		using (Host host = new Host("Encounter", "scientist_1")) {
			host.StartBattle();
			Vector3 from = Host.Hero.transform.position;
			// FireAt launches every ready minion at the hero's starting position, bringing minions
			// near it.
			host.FireAt(from);
			bool jumped = false, disabled = false, restored = false, gravity = false, reflect = false, teleporting = false;
			int minesAfterFirstTeleport = -1;
			host.Watch(40, () => {
				jumped |= Host.Hero && Vector3.Distance(Host.Hero.transform.position, from) > 100f;
				disabled |= Host.Ship.portStatus == MothershipVehicle.PortStatus.DISABLED;
				// restored is set only on a sample where the ports are ON after DISABLED has
				// already been seen.
				restored |= disabled && Host.Ship.portStatus == MothershipVehicle.PortStatus.ON;
				gravity |= Object.FindObjectOfType<GravityMine>() != null;
				reflect |= System.Array.Exists(Object.FindObjectsOfType<Damagable>(), d => d.collisionType == Damagable.COLLISION_TYPE.REFLECT && d.GetComponent<Shield>());
				// Its teleportCount is 2: the directive after TELEPORT (a gravity mine) comes after both jumps.
				teleporting |= Host.Hero.preventMovementAnimations;
				// The first sample where preventMovementAnimations is false again after being true
				// reads the mine count; the -1 guard stops any later read.
				if (teleporting && !Host.Hero.preventMovementAnimations && minesAfterFirstTeleport < 0) {
					minesAfterFirstTeleport = Object.FindObjectsOfType<GravityMine>().Length;
				}
			});
			Assert.True(jumped);
			Assert.True(disabled);
			Assert.True(restored);
			Assert.True(gravity);
			Assert.True(reflect);
			Assert.Equal(0, minesAfterFirstTeleport);

			// A minion that flies through a settled gravity mine's field and out of it is let go.
			GravityMine mine = null;
			float settled = 0;
			// Up to 600 steps of 0.1 s: settled grows by 0.1 while the held mine exists and drops
			// to 0 when it is gone, and a gone mine is replaced by a new search, so the loop ends
			// about 2.2 s after a mine is found.
			for (int i = 0; i < 600 && settled < 2.2f; i++) {
				host.Run("wait 0.1");
				settled = mine ? settled + 0.1f : 0;
				mine = mine ? mine : Object.FindObjectOfType<GravityMine>();
			}
			MinionPhysicsVehicle minion = System.Array.Find(Host.Ship.ports, p => p.portedMinion).portedMinion;
			// In beside the mine, then out across the screen's middle, away from the hero.
			Vector3 by = mine.transform.position + new Vector3(120, 0, 0);
			// Into the point 120 right of the mine, then 300 toward y 0: upward when the point is
			// below it, downward otherwise.
			host.Drag(minion.transform.position, by, by + new Vector3(0, by.y < 0 ? 300 : -300, 0));
			// Waits at most 60 × 0.05 = 3 s for the minion to leave its path, then a quarter
			// second more.
			for (int i = 0; i < 60 && minion.FollowPath; i++) {
				host.Run("wait 0.05");
			}
			host.Run("wait 0.25");
			Assert.True(Mathf.Abs(minion.GetComponent<Rigidbody>().velocity.y) > 590f);
		}
	}

	[Fact]
	public void TheGlitchTeleportMissileFliesFromAHeroNodeThroughMidAndFarNodesToTheShip() {
		using (Host host = new Host("Encounter", "glitch_1")) {
			host.StartBattle();
			List<SpatialNode.SpatialNodeZone> zones = new List<SpatialNode.SpatialNodeZone>();
			List<float> hits = new List<float>();
			Host.Ship.GetComponent<Damagable>().DamageCallback.Add(hits.Add);
			HeroTeleportMissile missile = null;
			host.Watch(8, () => {
				// ?? tests the plain reference, not Unity's destroyed check, so the first missile
				// found is kept after it is destroyed and Assert.False below can see that it is
				// gone.
				missile = missile ?? Object.FindObjectOfType<HeroTeleportMissile>();
				// A zone is added only when it differs from the last one recorded, so the list
				// holds each change of zone rather than each sample.
				if (missile && missile._node && (zones.Count == 0 || zones[zones.Count - 1] != missile._node.GetZone())) {
					zones.Add(missile._node.GetZone());
				}
			});
			Assert.Equal(new[] { SpatialNode.SpatialNodeZone.MID, SpatialNode.SpatialNodeZone.FAR }, zones);
			Assert.False(missile);
			Assert.Contains(20f, hits);

			// Its next form, Ortiz.exe, fights on with the juggernaut's pack (charge laser, no arms).
			Assert.True(host.KillHero(20));
			host.Run("wait 0.1");
			Assert.Equal("Ortiz.exe", Host.Hero.name);
			bool charged = false;
			// The is pattern fails on a null result, so only an existing LaserMissile that IsBusy
			// sets charged.
			host.Watch(4, () => charged |= Object.FindObjectOfType<LaserMissile>() is LaserMissile laser && laser.IsBusy());
			Assert.True(charged);
		}
	}

	[Fact]
	public void ANodeSearchGivesNoSpotWhenEveryNodeIsTakenAndAMineNodeLinksBothMidNodesBesideIt() {
		using (Host host = new Host("Encounter", "basic_1")) {
			host.StartBattle();
			HeroAIManager ai = Object.FindObjectOfType<HeroAIManager>();
			// Far node 3 links back to mid node 1 and then mid node 0, in that order.
			Assert.Equal(new[] { ai.GetMidNode(1), ai.GetMidNode(0) }, ai.GetFarNode(3).BackwardNodes());
			// With every mid and far node holding the hero, no free node is left, so both searches
			// give null.
			foreach (SpatialNode node in ai.GetMidNodes()) node.SetObject(Host.Hero);
			foreach (SpatialNode node in ai.GetFarNodes()) node.SetObject(Host.Hero);
			Assert.Null(ai.FindNodeInZone(SpatialNode.SpatialNodeZone.MID));
			Assert.Null(ai.FindNodeInZone(SpatialNode.SpatialNodeZone.FAR));
		}
	}

	[Fact]
	public void ABossBattleHeroIsBuiltFromTheFinalFormAndGoesStraightToItsNextFormInPlace() {
		using (Host host = new Host("Encounter", "scientist_2")) {
			host.StartBattle();
			Assert.True(Host.Hero.GetAnimation().IsPlaying("ScientistBullethellStop"));
			HeroVehicle first = Host.Hero;
			Vector3 at = first.transform.position;
			Assert.True(host.KillHero(20));
			host.Run("wait 0.5");
			Assert.Equal("Subject Zero Prime", Host.Hero.name);
			// The x matches to whole units 0.5 s after the kill, so the next form stands where the
			// first fell.
			Assert.Equal(at.x, Host.Hero.transform.position.x, 0);
			Assert.Empty(Object.FindObjectsOfType<Health>());
			Assert.Empty(Object.FindObjectsOfType<Scrap>());
		}
	}

	[Fact]
	public void AnAsteroidBattleTurnsTheDebrisOnAndTheAsteroidsDriftAcross() {
		using (Host host = new Host("Encounter", "basic_2")) {
			// One second lets the level load so the AsteroidField can be found before the battle
			// starts.
			host.Run("wait 1");
			AsteroidField field = Object.FindObjectOfType<AsteroidField>();
			Assert.False(field.deployDebris);
			host.StartBattle();
			Assert.True(field.deployDebris);
			Asteroid rock = field.GetComponentInChildren<Asteroid>();
			float x = rock.transform.position.x;
			host.Run("wait 1");
			Assert.True(rock.transform.position.x < x);
		}
	}
}
