using System.Collections.Generic;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

public class HeroTests {
	[Fact]
	public void TheJuggernautChargesItsLaserPlacesFiringTurretMinesAndSendsOutItsArms() {
		using (Host host = new Host("Encounter", "juggernaut_1")) {
			host.StartBattle();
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
			host.FireAt(from);
			bool jumped = false, disabled = false, gravity = false, reflect = false;
			host.Watch(30, () => {
				jumped |= Host.Hero && Vector3.Distance(Host.Hero.transform.position, from) > 100f;
				disabled |= Host.Ship.portStatus == MothershipVehicle.PortStatus.DISABLED;
				gravity |= Object.FindObjectOfType<GravityMine>() != null;
				reflect |= System.Array.Exists(Object.FindObjectsOfType<Damagable>(), d => d.collisionType == Damagable.COLLISION_TYPE.REFLECT && d.GetComponent<Shield>());
			});
			Assert.True(jumped);
			Assert.True(disabled);
			Assert.True(gravity);
			Assert.True(reflect);
			Assert.Equal(MothershipVehicle.PortStatus.ON, Host.Ship.portStatus);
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
				missile = missile ?? Object.FindObjectOfType<HeroTeleportMissile>();
				if (missile && missile._node && (zones.Count == 0 || zones[zones.Count - 1] != missile._node.GetZone())) {
					zones.Add(missile._node.GetZone());
				}
			});
			Assert.Equal(new[] { SpatialNode.SpatialNodeZone.MID, SpatialNode.SpatialNodeZone.FAR }, zones);
			Assert.False(missile);
			Assert.Contains(20f, hits);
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
			Assert.Equal(at.x, Host.Hero.transform.position.x, 0);
			Assert.Empty(Object.FindObjectsOfType<Health>());
			Assert.Empty(Object.FindObjectsOfType<Scrap>());
		}
	}

	[Fact]
	public void AnAsteroidBattleTurnsTheDebrisOnAndTheAsteroidsDriftAcross() {
		using (Host host = new Host("Encounter", "basic_2")) {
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
