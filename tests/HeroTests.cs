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
			float shipBeforeMine = -1f, shipAfterMine = -1f;
			Damagable ship = Host.Ship.GetComponent<Damagable>();
			host.Watch(30, () => {
				LaserMissile laser = Object.FindObjectOfType<LaserMissile>();
				charged |= laser != null && laser.IsBusy();
				armsOut |= System.Array.Exists(Object.FindObjectsOfType<IKTest>(), a => !a.IsRetracted());
				if (Object.FindObjectOfType<TurretMine>() != null) {
					shipBeforeMine = shipBeforeMine < 0 ? ship.Health : shipBeforeMine;
					shipAfterMine = ship.Health;
				}
			});
			Assert.True(charged);
			Assert.True(armsOut);
			Assert.True(shipAfterMine < shipBeforeMine);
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
	public void TheGlitchTeleportMissileFliesFromAHeroNodeThroughMidAndFarNodes() {
		using (Host host = new Host("Encounter", "glitch_1")) {
			host.StartBattle();
			List<string> nodes = new List<string>();
			host.Watch(6, () => {
				HeroTeleportMissile missile = Object.FindObjectOfType<HeroTeleportMissile>();
				if (missile && missile._node && !nodes.Contains(missile._node.name)) {
					nodes.Add(missile._node.name);
				}
			});
			Assert.StartsWith("ShieldNode", nodes[0]);
			Assert.Contains(nodes, n => n.StartsWith("MineNode"));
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
