// Stand-in for the Master Audio sound manager: no audio is played. Playing a sound group prints
// "[sound] <name>" and playlist changes print "[music] ..."; volumes and the playlist state are
// kept. A group's playing variation (an object with an AudioSource) is made on first ask and kept
// across levels. (ICustomEventReceiver is in the game's own src/.)
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DarkTonic.MasterAudio {
	public class MasterAudio {
		public class Playlist {
			public string playlistName;
		}

		public static float MasterVolumeLevel = 1f;
		public static float PlaylistMasterVolume = 1f;
		private static readonly Dictionary<string, SoundGroupVariation> _variations = new Dictionary<string, SoundGroupVariation>();

		public static PlaySoundResult PlaySound(string soundGroupName) {
			Console.WriteLine("[sound] " + soundGroupName);
			SoundGroupVariation v;
			if (_variations.TryGetValue(soundGroupName, out v) && v != null)
				v.GetComponent<AudioSource>().Play();
			return new PlaySoundResult(soundGroupName);
		}

		public static void StopAllOfSound(string soundGroupName) {
			SoundGroupVariation v;
			if (_variations.TryGetValue(soundGroupName, out v) && v != null)
				v.Stop(false);
		}

		public static void PauseSoundGroup(string soundGroupName) {
			SoundGroupVariation v;
			if (_variations.TryGetValue(soundGroupName, out v) && v != null)
				v.GetComponent<AudioSource>().Pause();
		}

		public static void UnpauseSoundGroup(string soundGroupName) {
			SoundGroupVariation v;
			if (_variations.TryGetValue(soundGroupName, out v) && v != null)
				v.GetComponent<AudioSource>().UnPause();
		}

		public static void ChangePlaylistByName(string playlistName, bool playFirstClip = true) {
			PlaylistController.Active().ChangePlaylist(playlistName, playFirstClip);
		}

		public static void TriggerPlaylistClip(string clipName) {
			PlaylistController.Active().TriggerPlaylistClip(clipName);
		}

		internal static SoundGroupVariation VariationFor(string soundGroupName) {
			SoundGroupVariation v;
			if (!_variations.TryGetValue(soundGroupName, out v) || v == null) {
				GameObject go = new GameObject(soundGroupName);
				UnityEngine.Object.DontDestroyOnLoad(go);
				go.AddComponent<AudioSource>().Play();
				_variations[soundGroupName] = v = go.AddComponent<SoundGroupVariation>();
			}
			return v;
		}
	}

	public class PlaySoundResult {
		private readonly string _group;
		private SoundGroupVariation _variation;

		public PlaySoundResult(string soundGroupName) {
			_group = soundGroupName;
		}

		public SoundGroupVariation ActingVariation {
			get { return _variation != null ? _variation : (_variation = MasterAudio.VariationFor(_group)); }
		}
	}

	// One playing sound of a group; needs an AudioSource on its object.
	public class SoundGroupVariation : MonoBehaviour {
		public void Stop(bool stopEndDetection = false) {
			GetComponent<AudioSource>().Stop();
		}
	}

	public class AudioEventGroup {
	}
}
