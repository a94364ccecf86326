/*
 * Port upgrade rules on basic_1. Upgrade broadcasts UpdateShipComponent with the port, type and
 * level, and the tests then read the scrap and the ported minion's components. In these tests type
 * 1 gives a SpeedMinion, type 0 removes it, and type 4 gives a DoubleHealthMinion.
 */
using UnityEngine;
using Xunit;

public class PortTests {
	static void Upgrade(int port, int type, int level) {
		Messenger.Broadcast<int, int, int>("UpdateShipComponent", port, type, level);
	}

	[Fact]
	public void AnUpgradeChargesSkippedLevelsTooAndGoingBackToTheBaseTypeRefundsHalf() {
		using (Host host = new Host("Encounter", "basic_1")) {
			host.StartBattle();
			Port port = Host.Ship.ports[1];

			Host.Ship.AddScrap(20);
			Upgrade(1, 1, 0);
			// Speed I to III: 5 for the skipped Speed II and 8 for Speed III, after Speed I's 3.
			Upgrade(1, 1, 2);
			Assert.Equal(4f, Host.Ship.GetScrap());
			Upgrade(1, 0, 0);
			// 20 − 3 − 13 leaves 4; going back to type 0 returns 4, half of Speed III's 8, which
			// makes 8.
			Assert.Equal(8f, Host.Ship.GetScrap());
			Assert.Null(port.portedMinion.GetComponent<SpeedMinion>());
		}
	}

	[Fact]
	public void ATwoHitMinionDiesOnItsSecondHitAndThePortReloadsAfterItsReloadTime() {
		using (Host host = new Host("Encounter", "basic_1")) {
			host.StartBattle();
			Host.Ship.AddScrap(3);
			Upgrade(0, 4, 0);
			Port port = Host.Ship.ports[0];
			MinionPhysicsVehicle minion = port.portedMinion;
			host.Drag(minion.transform.position, minion.transform.position + new Vector3(0, 300, 0));
			DamagableHitCount health = minion.GetComponent<DamagableHitCount>();

			health.OnDamage(1, 0);
			host.Run("wait 0.1");
			Assert.Equal(1, health.hitsRemaining);
			Assert.Equal(health.MaxHealth / 2, health.Health);
			Assert.True(minion);
			health.OnDamage(1, 0);
			host.Run("wait 0.1");
			Assert.False(minion);
			// The port is still empty 0.9 s after the killing hit and reloaded by 1.1 s, and the
			// reloaded minion keeps the type 4 upgrade.
			host.Run("wait 0.8");
			Assert.Null(port.portedMinion);
			host.Run("wait 0.2");
			Assert.NotNull(port.portedMinion.GetComponent<DoubleHealthMinion>());
		}
	}
}
