// Stand-in for Master Audio's playlist controller: keeps the current playlist and clip (no music is
// played; changes print "[music] ..."). The host may place one; if none exists, one named
// "PlaylistController" is made on first ask and kept across levels.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DarkTonic.MasterAudio {
	public class PlaylistController : MonoBehaviour {
		private static readonly List<PlaylistController> _instances = new List<PlaylistController>();
		public MasterAudio.Playlist CurrentPlaylist = new MasterAudio.Playlist();
		public AudioClip CurrentPlaylistClip;

		void Awake() {
			_instances.Add(this);
		}

		void OnDestroy() {
			_instances.Remove(this);
		}

		public static PlaylistController InstanceByName(string playlistControllerName, bool errorIfNotFound = true) {
			_instances.RemoveAll(c => c == null);
			PlaylistController pc = _instances.Find(c => c.gameObject.name == playlistControllerName);
			if (pc == null) {
				GameObject go = new GameObject(playlistControllerName);
				DontDestroyOnLoad(go);
				pc = go.AddComponent<PlaylistController>();
			}
			return pc;
		}

		internal static PlaylistController Active() {
			_instances.RemoveAll(c => c == null);
			return _instances.Count > 0 ? _instances[0] : InstanceByName("PlaylistController");
		}

		public void ChangePlaylist(string playlistName, bool playFirstClip = true) {
			CurrentPlaylist = new MasterAudio.Playlist { playlistName = playlistName };
			CurrentPlaylistClip = null;
			Console.WriteLine("[music] playlist " + playlistName);
		}

		public void TriggerPlaylistClip(string clipName) {
			CurrentPlaylistClip = new AudioClip { name = clipName };
			Console.WriteLine("[music] " + clipName);
		}
	}
}
