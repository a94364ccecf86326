/*
 * Loads scenes through Host, drives them with text commands ("wait" seconds, "tap" an object path,
 * "drag" through x y pairs) and checks scene state. The splash tests expect the curtain to clear,
 * minions to follow their paths and MainMenu to load, either after the timeout or on a tap. The
 * menu test seeds server scores and a PlayerPrefs key before waiting. It then checks card contents
 * and locks, card flipping, world rotation by dragging, and that launching an encounter fills
 * MissionDetails.
 */
using UnityEngine;
using Xunit;

public class StartTests {
	[Fact]
	public void SplashOpensSendsTheMinionsToTheLogoThenLoadsTheMainMenu() {
		using (Host host = new Host("Splash")) {
			UISprite curtain = Host.Find<UISprite>("Curtain");
			Assert.Equal(1f, curtain.color.a);
			host.Run("wait 3");
			Assert.Equal(0f, curtain.color.a);
			Assert.All(Object.FindObjectsOfType<MinionBaseVehicle>(), m => Assert.True(m.FollowPath));
			host.Run("wait 8");
			Assert.Equal("MainMenu", Application.loadedLevelName);
		}
	}

	[Fact]
	public void ATapOnTheSplashSkipsToTheMainMenu() {
		using (Host host = new Host("Splash")) {
			host.Run("wait 1.5", "tap Screen", "wait 1.5");
			Assert.Equal("MainMenu", Application.loadedLevelName);
		}
	}

	[Fact]
	public void MainMenuCardsShowTheEncountersLocksHighScoresAndStartTheChosenOne() {
		using (Host host = new Host("MainMenu")) {
			host.Server.Scores["tutorial"] = new System.Collections.Generic.List<long> { 900, 700 };
			// Set before the wait so the cards read it; with it, tutorial is expected white and
			// unlocked while basic_1 stays red and locked.
			PlayerPrefs.SetString("hero_tutorial_boss", "a");
			host.Run("wait 1.5");
			EncounterItem[] cards = Object.FindObjectsOfType<EncounterItem>();
			Assert.Equal(new[] { "tutorial", "basic_1", "juggernaut_1", "scientist_1" }, System.Array.ConvertAll(cards, c => c.name));
			Assert.Equal("PROLOGUE", Host.Find<UILabel>("tutorial/Cover/Title").text);
			// Seeded 900 and 700, the card is expected to show 700.
			Assert.Equal("700", Host.Find<UILabel>("tutorial/HighScore").text);
			Assert.Equal(Color.white, cards[0].portraits[0].color);
			Assert.Equal(Color.red, cards[1].portraits[0].color);
			Assert.False(cards[0]._locked.enabled);
			Assert.True(cards[1]._locked.enabled);

			host.Run("tap basic_1/Cover", "wait 1", "tap basic_1/GoButton", "wait 0.1");
			// Precision 1 compares to one decimal place; the tapped cover has turned half round.
			Assert.Equal(180f, cards[1].cover.transform.eulerAngles.y, 1);
			// Still MainMenu because basic_1 is locked, so its GoButton does not launch.
			Assert.Equal("MainMenu", Application.loadedLevelName);

			Transform world = GameObject.Find("World").transform;
			host.Run("drag 0 0 -5 0 -10 0 -15 0 -20 0 -25 0 -30 0 -35 0 -40 0", "wait 3");
			// A 40 unit leftward drag settles the world on the 90 degree stop.
			Assert.Equal(90f, world.eulerAngles.y, 1);
			// Past the last stop the world snaps round to 0; a slow drag snaps only once let go.
			host.Run("drag 0 0 -15 0 -30 0 -45 0 -60 0 -75 0 -90 0 -105 0 -120 0", "wait 3");
			Assert.Equal(0f, world.eulerAngles.y, 1);
			host.Run("drag 0 0 -0.05 0 -0.1 0 -0.15 0 -0.2 0", "wait 3");
			Assert.Equal(90f, world.eulerAngles.y, 1);
			// At the 90 degree stop basic_2's card is reachable and unlocked.
			host.Run("tap basic_2/GoButton", "wait 0.1");
			Assert.Equal("Encounter", Application.loadedLevelName);
			Assert.Equal("basic_2", Singleton<MissionDetails>.Instance.encounterId);
			Assert.Equal("BASIC", Singleton<MissionDetails>.Instance.encounterType);
		}
	}
}
