// Stand-in for the Unity engine's API: AudioClip, AudioSource (silent), TextAsset and WWW
// (file:// read at once, http(s):// fetched with HttpClient; a coroutine can yield it).
using System;
using System.Collections;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class AudioClip : Object
	{
		public float length;
	}

	// Plays nothing; isPlaying follows the clip's length (unscaled time) unless it loops.
	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f, pitch = 1f;
		public bool loop;
		float _start = -1f, _pausedAt = -1f;

		public bool isPlaying
		{
			get
			{
				if (_start < 0f || _pausedAt >= 0f || clip == null) return false;
				return loop || pitch == 0f || (Time.realtimeSinceStartup - _start) * Mathf.Abs(pitch) < clip.length;
			}
		}
		public void Play() { _start = Time.realtimeSinceStartup; _pausedAt = -1f; }
		public void Stop() { _start = _pausedAt = -1f; }
		public void Pause() { if (isPlaying) _pausedAt = Time.realtimeSinceStartup; }
		public void UnPause() { if (_pausedAt >= 0f) { _start += Time.realtimeSinceStartup - _pausedAt; _pausedAt = -1f; } }
	}

	public class TextAsset : Object
	{
		public string text { get; } = "";
	}

	public class WWW : IEnumerator
	{
		static readonly HttpClient _http = new HttpClient();
		readonly Task _task;
		byte[] _bytes;

		public readonly string url;
		public WWW(string url)
		{
			this.url = url;
			if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
			{
				try { _bytes = File.ReadAllBytes(new Uri(url).LocalPath); }
				catch (Exception) { }
			}
			else _task = Fetch();
		}

		async Task Fetch()
		{
			try
			{
				using (var r = await _http.GetAsync(url))
					_bytes = await r.Content.ReadAsByteArrayAsync();
			}
			catch (Exception) { }
		}

		public bool isDone { get { return _task == null || _task.IsCompleted; } }
		public byte[] bytes { get { return isDone && _bytes != null ? _bytes : new byte[0]; } }
		public Texture2D texture { get { var t = new Texture2D(2, 2); LoadImageIntoTexture(t); return t; } }
		// Data that is not an image gives an 8x8 texture.
		public void LoadImageIntoTexture(Texture2D tex)
		{
			if (!tex.LoadImage(bytes)) tex.width = tex.height = 8;
		}

		// As a coroutine step: waits until the download is done.
		object IEnumerator.Current { get { return null; } }
		bool IEnumerator.MoveNext() { return !isDone; }
		void IEnumerator.Reset() { }
	}
}
