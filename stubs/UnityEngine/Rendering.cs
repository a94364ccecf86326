// Stand-in for the Unity engine's API: Camera (orthographic math over the Screen), Renderer,
// Material, Shader, textures, ParticleSystem, GL and Gizmos. Nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		static Camera _main;
		public float orthographicSize = 5f, farClipPlane = 1000f;
		public Color backgroundColor = new Color(0.19f, 0.3f, 0.47f, 0f);

		// The enabled camera tagged "MainCamera", else the first enabled camera.
		public static Camera main
		{
			get
			{
				if (_main != null && _main.isActiveAndEnabled && _main.CompareTag("MainCamera")) return _main;
				Camera first = null;
				foreach (var c in Object.FindObjectsOfType<Camera>())
				{
					if (!c.enabled) continue;
					if (c.CompareTag("MainCamera")) return _main = c;
					if (first == null) first = c;
				}
				// When no enabled camera is tagged MainCamera, Unity's Camera.main gives null, but
				// this stub falls back to the first enabled untagged camera.
				return first;
			}
		}

		public int pixelWidth { get { return Screen.width; } }
		public int pixelHeight { get { return Screen.height; } }
		public float aspect { get { return (float)pixelWidth / pixelHeight; } }

		public Vector3 WorldToViewportPoint(Vector3 p)
		{
			Vector3 l = Quaternion.Inverse(transform.rotation) * (p - transform.position);
			return new Vector3(l.x / (2f * orthographicSize * aspect) + 0.5f, l.y / (2f * orthographicSize) + 0.5f, l.z);
		}
		public Vector3 ViewportToWorldPoint(Vector3 v)
		{
			var l = new Vector3((v.x - 0.5f) * 2f * orthographicSize * aspect, (v.y - 0.5f) * 2f * orthographicSize, v.z);
			return transform.position + transform.rotation * l;
		}
		public Vector3 WorldToScreenPoint(Vector3 p)
		{
			Vector3 v = WorldToViewportPoint(p);
			return new Vector3(v.x * pixelWidth, v.y * pixelHeight, v.z);
		}
		public Vector3 ScreenToWorldPoint(Vector3 s)
		{
			return ViewportToWorldPoint(new Vector3(s.x / pixelWidth, s.y / pixelHeight, s.z));
		}
	}

	public class Renderer : Component
	{
		public Material sharedMaterial;
		int _ownedBy;

		// The first read makes this renderer its own copy of the shared material.
		public Material material
		{
			get
			{
				if (_ownedBy != GetInstanceID() || sharedMaterial == null)
				{
					sharedMaterial = sharedMaterial != null ? new Material(sharedMaterial) : new Material((Shader)null);
					_ownedBy = GetInstanceID();
				}
				return sharedMaterial;
			}
			set { sharedMaterial = value; _ownedBy = GetInstanceID(); }
		}

		// A unit quad or cube under the object's transform.
		public Bounds bounds
		{
			get { Vector3 s = transform.lossyScale; return new Bounds(transform.position, new Vector3(Mathf.Abs(s.x), Mathf.Abs(s.y), Mathf.Abs(s.z))); }
		}
	}

	public class MeshRenderer : Renderer { }

	public class Shader : Object
	{
		static readonly Dictionary<string, Shader> _all = new Dictionary<string, Shader>();
		public static Shader Find(string name)
		{
			// Any name gives a shader, which is created on first request; Unity's Shader.Find
			// gives null for a shader it cannot find.
			if (!_all.TryGetValue(name, out var s)) _all[name] = s = new Shader { name = name };
			return s;
		}
	}

	// Properties by name: colours, textures and texture offsets ("<name>_ST").
	public class Material : Object
	{
		readonly Dictionary<string, object> _props;
		public Shader shader;

		public Material(Shader shader) { this.shader = shader; _props = new Dictionary<string, object>(); }
		public Material(Material source) { shader = source.shader; name = source.name; _props = new Dictionary<string, object>(source._props); }

		T Get<T>(string key, T fallback) { return _props.TryGetValue(key, out var v) ? (T)v : fallback; }
		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
		public Vector2 mainTextureOffset { get { return GetTextureOffset("_MainTex"); } set { SetTextureOffset("_MainTex", value); } }
		public void SetColor(string name, Color value) { _props[name] = value; }
		public Color GetColor(string name) { return Get(name, Color.white); }
		public void SetTexture(string name, Texture value) { _props[name] = value; }
		public Texture GetTexture(string name) { return Get<Texture>(name, null); }
		public void SetTextureOffset(string name, Vector2 value) { _props[name + "_ST"] = value; }
		public Vector2 GetTextureOffset(string name) { return Get(name + "_ST", Vector2.zero); }
	}

	public class Texture : Object
	{
		public int width { get; internal set; }
		public int height { get; internal set; }
	}

	// Size only; no pixels are kept.
	public class Texture2D : Texture
	{
		public Texture2D(int width, int height) { this.width = width; this.height = height; }

		// Reads the size from PNG or JPEG data.
		public bool LoadImage(byte[] data)
		{
			if (data == null || data.Length < 24) return false;
			if (data[0] == 0x89 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G')
			{
				width = Be32(data, 16); height = Be32(data, 20);
				return true;
			}
			if (data[0] != 0xFF || data[1] != 0xD8) return false;
			for (int i = 2; i + 9 < data.Length && data[i] == 0xFF; i += 2 + (data[i + 2] << 8 | data[i + 3]))
			{
				int marker = data[i + 1];
				if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
				{
					height = data[i + 5] << 8 | data[i + 6]; width = data[i + 7] << 8 | data[i + 8];
					return true;
				}
			}
			return false;
		}
		static int Be32(byte[] d, int i) { return d[i] << 24 | d[i + 1] << 16 | d[i + 2] << 8 | d[i + 3]; }

		// Lays the textures out side by side in one row (scaled down to fit maximumAtlasSize); this
		// texture takes the row's size. Returns each texture's rect in UV units.
		public Rect[] PackTextures(Texture2D[] textures, int padding, int maximumAtlasSize = 2048)
		{
			int w = -padding, h = 0;
			foreach (var t in textures) { w += t.width + padding; h = Math.Max(h, t.height); }
			var rects = new Rect[textures.Length];
			if (w <= 0 || h <= 0) return rects;
			float scale = Math.Min(1f, Math.Min((float)maximumAtlasSize / w, (float)maximumAtlasSize / h));
			width = Mathf.RoundToInt(w * scale); height = Mathf.RoundToInt(h * scale);
			float x = 0f;
			for (int i = 0; i < textures.Length; i++)
			{
				float tw = Mathf.Round(textures[i].width * scale), th = Mathf.Round(textures[i].height * scale);
				rects[i] = new Rect(x / width, 0f, tw / width, th / height);
				x += tw + padding * scale;
			}
			return rects;
		}
	}

	public enum ParticleSystemSimulationSpace { Local = 0, World = 1 }

	// Emits for duration seconds after Play (forever if loop); alive until startLifetime after that.
	public class ParticleSystem : Component
	{
		public struct Particle { public Color32 color; }

		public float duration = 5f, startLifetime = 5f, startSpeed = 5f;
		public bool loop;
		public int maxParticles = 1000;
		public ParticleSystemSimulationSpace simulationSpace;
		float _start = float.NaN, _end;
		Particle[] _particles = new Particle[0];

		public bool isPlaying { get { return _start <= Time.time && Time.time < _end; } }
		public bool IsAlive() { return _start <= Time.time && Time.time < _end + startLifetime; }
		public void Play()
		{
			if (isPlaying) return;
			_start = Time.time;
			_end = loop ? float.PositiveInfinity : _start + duration;
		}
		/// <summary>
		/// This stub never emits particles, so this copies only what SetParticles last stored and
		/// gives 0 before that, while Unity returns the particles it has emitted.
		/// </summary>
		public int GetParticles(Particle[] particles)
		{
			int n = Math.Min(particles.Length, _particles.Length);
			Array.Copy(_particles, particles, n);
			return n;
		}
		public void SetParticles(Particle[] particles, int size)
		{
			_particles = new Particle[size];
			Array.Copy(particles, _particles, size);
		}
	}

	public static class GL
	{
		public static void Clear(bool clearDepth, bool clearColor, Color backgroundColor) { }
	}

	public static class Gizmos
	{
		public static Color color { get; set; }
		public static void DrawWireSphere(Vector3 center, float radius) { }
	}
}
