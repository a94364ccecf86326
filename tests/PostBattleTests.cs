/*
 * Summary and upgrader screens after basic_1's first hero. AfterFirstHero kills that hero within
 * 40 s and waits 10 s for the summary. It then returns the Host, which the caller's using block
 * disposes.
 */
using UnityEngine;
using Xunit;

public class PostBattleTests {
	/// <summary>A basic_1 battle up to the summary after its first hero.</summary>
	static Host AfterFirstHero() {
		Host host = new Host("Encounter", "basic_1");
		host.StartBattle();
		Assert.True(host.KillHero(40));
		host.Run("wait 10");
		return host;
	}

	[Fact]
	public void TheSummaryTypesOutTheBeatenHeroAndItsStats() {
		using (Host host = AfterFirstHero()) {
			Assert.Equal("Cadet Rex", Host.Find<UILabel>("Summary/Name").text);
			string stats = string.Empty;
			foreach (UILabel row in Host.Find<UITable>("Stats").GetComponentsInChildren<UILabel>()) {
				stats += row.text + "\n";
			}
			Assert.Contains("Time:", stats);
			Assert.Contains("[New Best Time!]", stats);
			Assert.Contains("Minions Used:", stats);
			Assert.Contains("Damage Taken:", stats);
			Assert.NotNull(Program.Find("NextHeroButton"));
		}
	}

	[Fact]
	public void AnUpgradeChosenInTheUpgraderIsChargedOrRefusedWithAFadingMessage() {
		using (Host host = AfterFirstHero()) {
			// Adds the difference to 5, which is negative if more scrap was collected, so scrap is
			// exactly 5 whatever the battle left.
			Host.Ship.AddScrap(5 - (int)Host.Ship.GetScrap());
			// PortButton2 selects ports[1], the second port, as the SpeedMinion check below shows.
			host.Run("tap UpgradesTab", "tap PortButton2", "tap Speed1");
			Assert.Equal("Speed I", Host.Find<UILabel>("Details/Title").text);
			Assert.Equal("3", Host.Find<UILabel>("Details/Cost").text);
			host.Run("tap UpgradeButton", "wait 2");
			Assert.Equal(2f, Host.Ship.GetScrap());
			Assert.NotNull(Host.Ship.ports[1].portedMinion.GetComponent<SpeedMinion>());

			// Speed III costs more than the 2 left, so it is refused and the scrap stays at 2.
			host.Run("tap Speed3", "tap UpgradeButton");
			UILabel message = Host.Find<UILabel>("Details/UpgraderMessage");
			Assert.Equal("Not enough scrap!", message.text);
			Assert.Equal(2f, Host.Ship.GetScrap());
			host.Run("wait 7");
			Assert.Equal(0f, message.color.a);
		}
	}

	[Fact]
	public void RepairHealsTwentyForItsCostUntilTheShipIsFull() {
		using (Host host = AfterFirstHero()) {
			Damagable ship = Host.Ship.GetComponent<Damagable>();
			ship.OnDamage(30, 0);
			// Scrap is set to exactly 10; one repair costs 1 and heals 20, for example 270 of 300
			// to 290.
			Host.Ship.AddScrap(10 - (int)Host.Ship.GetScrap());
			float health = ship.Health;
			host.Run("tap UpgradesTab", "tap RepairTab");
			Assert.Equal("Health: " + health + "/300", Host.Find<UILabel>("Repair/HealthAmount").text);
			host.Run("tap RepairButton", "wait 0.1");
			Assert.Equal(health + 20, ship.Health);
			Assert.Equal(9f, Host.Ship.GetScrap());
			// At full health a repair is refused with Max Health! and costs nothing.
			ship.OnHeal(300);
			host.Run("tap RepairButton", "wait 0.1");
			Assert.Equal("Max Health!", Host.Find<UILabel>("Repair/RepairMessage").text);
			Assert.Equal(9f, Host.Ship.GetScrap());
		}
	}

	[Fact]
	public void ContinueSpawnsTheNextHeroAndThePortsComeBackOn() {
		using (Host host = AfterFirstHero()) {
			host.Run("tap NextHeroButton", "wait 6");
			Assert.Equal("Ensign Vale", Host.Hero.name);
			Assert.Null(Program.Find("Summary"));
			// Every port's minion is online again once the next hero has arrived.
			Assert.All(Host.Ship.ports, p => Assert.True(p.portedMinion.online));
		}
	}
}
