/*
 * Plays story encounters through Host. The prologue boss cannot die; its faux death swaps the hull
 * art in timed stages, then the ship leaves and save slot 1 is enabled. With no encounter id, the
 * walkthrough mission runs: it blocks touch while story messages show and spawns its own targets.
 * It then walks through scrap, upgrades and repair, and the player's ship is left alive after
 * heavy damage.
 */
using UnityEngine;
using Xunit;

public class StoryModeTests {
	/// <summary>
	/// Names the atlas element the Hull sprite shows, so the checks can follow art swaps.
	/// </summary>
	static string HullArt() {
		exSprite hull = Host.Find<exSprite>("Hull");
		return hull.atlas.elements[hull.index].name;
	}

	[Fact]
	public void ThePrologueBossCannotDieItsFauxDeathSpinsTheQualityThenTheShipEscapesAndUnlocksTheNextMission() {
		using (Host host = new Host("Encounter", "tutorial")) {
			host.StartBattle();
			Assert.Equal("Mysterious Enemy Ship", Host.Hero.name);
			Assert.InRange(Host.Ship.GetScrap(), 1f, 999f);
			Assert.NotNull(Host.Ship.ports[0].portedMinion.GetComponent<SpeedMinion>());
			Assert.Equal("ms-mothership", HullArt());
			Assert.Equal("ms", Host.Find<UILabel>("HeroName").bitmapFont.name);

			HeroVehicle boss = Host.Hero;
			// At most 20 volleys half a second apart; health holds at 0.1, so the health check
			// ends the loop early.
			for (int i = 0; i < 20 && boss.GetDamagable().Health > 0.1f; i++) {
				host.FireAt(boss.transform.position);
				host.Run("wait 0.5");
			}
			// Unity's bool conversion fails this once the object is destroyed.
			Assert.True(boss);
			Assert.Equal(0.1f, boss.GetDamagable().Health);
			Assert.StartsWith("You fools!", Host.Find<UILabel>("StoryMessage").text);
			// "is true" treats a missing or non-bool value as not enabled.
			Assert.False(GameSaver.GetSaveStateByIndex(1)["enabled"] is true);

			host.ReadStory();
			host.Run("wait 0.1");
			// Art goes snes at 0.1 s after the message, then nes by 3.3 s.
			Assert.Equal("snes-mothership", HullArt());
			host.Run("wait 3.2");
			Assert.Equal("nes-mothership", HullArt());
			host.Run("wait 3.5");
			host.ReadStory();
			host.Run("wait 8");
			Assert.Equal("MainMenu", Application.loadedLevelName);
			// The cast throws unless the slot now stores a bool.
			Assert.True((bool)GameSaver.GetSaveStateByIndex(1)["enabled"]);
		}
	}

	[Fact]
	public void TheWalkthroughTeachesLaunchingScrapUpgradesAndRepairOnItsOwnTargets() {
		using (Host host = new Host("Encounter")) {
			host.Run("wait 1");
			Assert.IsType<WalkthroughMissionManager>(Object.FindObjectOfType<MissionManager>());
			// Six taps page through the opening messages.
			for (int i = 0; i < 6; i++) {
				host.Run("tap StoryManager");
			}
			host.Run("wait 0.5");
			// Touch is off while a story message is shown and returns once it is read.
			Assert.False(EasyTouch.instance.enable);
			host.ReadStory();
			Assert.True(EasyTouch.instance.enable);
			host.FireAt(new Vector3(330, 0, 0));
			host.Run("wait 2");
			host.ReadStory();
			host.Run("wait 4.5");
			Assert.Equal("Paltry Asteroid", Host.Hero.name);

			// Killed, it stays while the scrap message is read.
			HeroVehicle asteroid = Host.Hero;
			host.KillHero(20);
			Assert.True(asteroid.GetDamagable().Health <= 0);
			host.ReadStory();
			host.Run("wait 6");
			host.ReadStory();
			host.Run("wait 1", "tap UpgradesTab", "wait 0.5");
			float scrap = Host.Ship.GetScrap();
			// The upgrade step expects at least 40 scrap to spend.
			Assert.True(scrap >= 40f);
			host.ReadStory();
			host.Run("tap RepairTab", "wait 0.5");
			// Repair is expected to grant 40 more scrap and leave the ship at 260 health.
			Assert.Equal(scrap + 40f, Host.Ship.GetScrap());
			Assert.Equal(260f, Host.Ship.GetComponent<Damagable>().Health);
			host.ReadStory();
			host.Run("tap RepairNextButton", "wait 0.5");
			host.ReadStory();
			host.Run("wait 5");
			Assert.Equal("Simple Hero", Host.Hero.name);

			// 300 damage exceeds the 260 health, yet the ship ends at 300 and the same hero
			// remains.
			Host.Ship.GetComponent<Damagable>().OnDamage(300, 0);
			host.Run("wait 0.5");
			Assert.StartsWith("Whoa.", Host.Find<UILabel>("StoryMessage").text);
			host.ReadStory();
			host.Run("wait 5");
			Assert.Equal(300f, Host.Ship.GetComponent<Damagable>().Health);
			Assert.Equal("Simple Hero", Host.Hero.name);
		}
	}
}
