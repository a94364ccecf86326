/*
 * End-of-battle flows on basic_1: pausing through the menu, losing, and winning every hero in two
 * battles in a row. The results come from Time.timeScale, the MasterAudio volumes, PlayerPrefs,
 * the save states and the server's scores. Each test finishes by moving on through the menu's
 * buttons.
 */
using System.Collections.Generic;
using DarkTonic.MasterAudio;
using UnityEngine;
using Xunit;

public class EndTests {
	[Fact]
	public void PauseStopsTimeTheSlidersSetAndKeepTheVolumesAHeroThatArrivedInThePauseFightsAfterItAndRestartReloadsAtNormalSpeed() {
		using (Host host = new Host("Encounter", "basic_1")) {
			// The menu is opened while the story still runs, and the story tap after it must bring
			// the hero in, since its position is read next.
			host.Run("wait 2", "tap StoryManager", "wait 2", "tap MenuButton", "tap StoryManager", "wait 1");
			Vector3 at = Host.Hero.transform.position;
			host.Run("wait 1");
			Assert.Equal(0f, Time.timeScale);
			// Vector3 Equals is exact per component, so with timeScale at 0 any movement at all
			// during the second fails.
			Assert.Equal(at, Host.Hero.transform.position);
			Assert.Equal("Paused", Host.Find<UILabel>("OutcomeLabel").text);
			Assert.True(Host.Find<UISprite>("MenuBackground").color.a > 0.5f);
			// Never saved, the volumes start full.
			Assert.Equal(1f, MasterAudio.PlaylistMasterVolume);
			Assert.Equal(1f, MasterAudio.MasterVolumeLevel);

			// The sliders are moved while paused, and the volumes they set must outlast the
			// unpause and the level reload further down.
			host.Run("slide MusicVolume 0.4", "slide SfxVolume 0.6", "tap MenuButton", "wait 0.5");
			Assert.Equal(1f, Time.timeScale);
			Assert.Equal(0.4f, MasterAudio.PlaylistMasterVolume);
			Assert.Equal(0.6f, MasterAudio.MasterVolumeLevel);
			host.Run("wait 6");
			Assert.NotEqual(at.y, Host.Hero.transform.position.y);

			host.Run("tap MenuButton", "tap RetryButton", "wait 1");
			Assert.Equal("Encounter", Application.loadedLevelName);
			Assert.Equal(1f, Time.timeScale);
			InGameMenu menu = Object.FindObjectOfType<InGameMenu>();
			// This InGameMenu comes from the reloaded level, so its sliders can only show 0.4 and
			// 0.6 if the volumes were kept.
			Assert.Equal(0.4f, menu.musicVolumeGO.GetComponent<UISlider>().value);
			Assert.Equal(0.6f, menu.soundVolumeGO.GetComponent<UISlider>().value);
		}
	}

	[Fact]
	public void LosingBlowsUpTheShipKeepsItsScrapAndSendsTheHeroesOff() {
		using (Host host = new Host("Encounter", "basic_1")) {
			host.StartBattle();
			Host.Ship.AddScrap(3);
			Port[] ports = Host.Ship.ports;
			Damagable ship = Host.Ship.GetComponent<Damagable>();
			ship.OnDamage(ship.MaxHealth, 0);
			HashSet<EffectTime> explosions = new HashSet<EffectTime>();
			// The ship's explosions are the ones set in front of it, at z -1.8.
			host.Watch(4.5f, () => explosions.UnionWith(System.Array.FindAll(Object.FindObjectsOfType<EffectTime>(), e => e.transform.position.z == -1.8f)));
			Assert.Equal(20, explosions.Count);
			// The ports went with their minions at once; the hull is still blowing up.
			Assert.True(Host.Ship);
			Assert.Null(GameObject.Find("Port1"));
			host.Run("wait 9.5");
			// ports was read before the loss, so the destroyed Ports can still be checked through
			// UnityEngine.Object's bool conversion.
			Assert.All(ports, p => Assert.False(p));
			Transform wreck = Object.FindObjectOfType<MothershipWreckage>().transform, part = wreck.Find("Part1");
			float spread = Vector3.Distance(part.position, wreck.position);
			host.Run("wait 1");
			// A second later Part1 is further from the wreck's centre, so the parts are flying
			// apart.
			Assert.True(Vector3.Distance(part.position, wreck.position) > spread);
			Assert.Equal("You Lose", Host.Find<UILabel>("OutcomeLabel").text);
			Assert.Equal(3, PlayerPrefs.GetInt("basic_1_Scrap"));
			Assert.All(Object.FindObjectsOfType<HeroVehicle>(), h => Assert.True(h.transform.position.x > 600f));

			host.Run("tap MenuButton", "wait 0.5");
			Assert.Equal(1f, Time.timeScale);
			host.Run("tap Menu", "wait 1");
			Assert.Equal("MainMenu", Application.loadedLevelName);
		}
	}

	[Fact]
	public void WinningTheLastHeroUnlocksTheNextEncounterPostsTheDamageTakenAsTheScoreAndFliesTheShipOff() {
		using (Host host = new Host("Encounter", "basic_1")) {
			for (int battle = 0; battle < 2; battle++) {
				host.StartBattle();
				float taken = 0;
				Damagable ship = Host.Ship.GetComponent<Damagable>();
				// Retry reloads the level with a new ship, so each battle adds its own callback;
				// damage taken once DidWin is true adds 0.
				ship.DamageCallback.Add(amount => taken += GameState.Instance.DidWin() ? 0 : amount);
				for (int i = 0; i < 3; i++) {
					// Heals keep the ship alive and take nothing off the score; the second battle's
					// extra hits make its score the higher. Hits after the win are not posted.
					ship.OnDamage(battle * 250, 0);
					ship.OnHeal(ship.MaxHealth);
					Assert.True(host.KillHero(60));
					host.Run("wait 10", "tap NextHeroButton", "wait 6");
				}
				Assert.Equal("You Win", Host.Find<UILabel>("OutcomeLabel").text);
				Assert.Equal("Play Again", Host.Find<UILabel>("RetryButton/Label").text);
				Assert.True(taken > 0);
				Assert.Equal(Mathf.RoundToInt(taken), host.Server.Scores["basic_1"][battle]);
				// Only the first battle's total is a new low, so only then is NewLowScore shown.
				Assert.Equal(battle == 0, GameObject.Find("NewLowScore") != null);
				Assert.True(Host.Ship.transform.position.x < -600f);
				host.Run("tap RetryButton", "wait 1");
			}
			Assert.True((bool)GameSaver.GetSaveStateByIndex(2)["enabled"]);
		}
	}
}
