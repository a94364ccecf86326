// The host: does the engine's part for the game in ../src. It keeps the player's data in a fresh
// folder under the system temp folder with the shipped sample bundle in it, starts the server
// stand-in, names the game's layers and builds levels by name (Levels.cs), runs the frame loop on
// simulated time (30 frames a second) and reads one command a line from standard input:
//   wait <seconds>            runs the game that long
//   tap <object>              an NGUI click on the active object ("a/b" is child b of an object a)
//   drag <x> <y> <x> <y> ...  one finger through the points (world units), a frame apart, through
//                             EasyTouch, and as NGUI presses and drags to the UI collider under it
//   slide <object> <value>    moves the object's NGUI slider
//   show                      labels, curtain, minions, menu cards, ship, ports and hero
//   quit
// Arguments: the first level (default Splash), then the encounter id for the encounter level.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;

public static class Program
{
	const float FrameTime = 1f / 30f;

	public static void Main(string[] args)
	{
		Server.GameServer server = Start(Path.Combine(Path.GetTempPath(), "mothership-host"));
		if (args.Length > 1)
		{
			SetMission(args[1]);
		}
		Application.LoadLevel(args.Length > 0 ? args[0] : "Splash");
		string line;
		while ((line = Console.ReadLine()) != null && Command(line))
		{
		}
		Engine.Quit();
		server.Stop();
	}

	/// <summary>A fresh player data folder with the sample bundle in it, the server stand-in, the
	/// game's layer names and the level builder; the engine starts empty.</summary>
	public static Server.GameServer Start(string data)
	{
		Engine.Reset();
		Messenger.Cleanup();
		if (Directory.Exists(data))
		{
			Directory.Delete(data, true);
		}
		Application.persistentDataPath = data;
		CopyFolder(Path.Combine(AppContext.BaseDirectory, "Bundle"), Path.Combine(data, "1"));
		PlayerPrefs.SetInt("latestBundle", 1);
		Server.GameServer server = new Server.GameServer();
		MissionManager.BaseUrl = server.Url;
		Levels.NameLayers();
		Engine.LevelLoader = Levels.Build;
		return server;
	}

	/// <summary>Chooses an encounter of the bundle's lists, as the main menu's GO does.</summary>
	public static void SetMission(string id)
	{
		foreach (bool story in new bool[] { true, false })
		{
			foreach (IDictionary encounter in Singleton<BundleManager>.Instance.GetEncounters(story))
			{
				if (encounter["_id"].ToString() == id)
				{
					MainMenuEncounterSelect.Choose(encounter);
				}
			}
		}
	}

	static void CopyFolder(string from, string to)
	{
		Directory.CreateDirectory(to);
		foreach (string file in Directory.GetFiles(from))
		{
			File.Copy(file, Path.Combine(to, Path.GetFileName(file)));
		}
		foreach (string folder in Directory.GetDirectories(from))
		{
			CopyFolder(folder, Path.Combine(to, Path.GetFileName(folder)));
		}
	}

	public static bool Command(string line)
	{
		string[] words = line.Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0 || words[0].StartsWith("#"))
		{
			return true;
		}
		Console.WriteLine("> " + line.Trim());
		try
		{
			switch (words[0])
			{
				case "wait":
					Wait(Number(words[1]));
					return true;
				case "tap":
					GameObject go = Find(string.Join(" ", words, 1, words.Length - 1));
					if (go != null)
					{
						UICamera.Click(go);
					}
					return true;
				case "drag":
					List<Vector2> points = new List<Vector2>();
					for (int i = 1; i + 1 < words.Length; i += 2)
					{
						points.Add(new Vector2(Number(words[i]), Number(words[i + 1])));
					}
					Drag(points);
					return true;
				case "slide":
					GameObject slider = Find(string.Join(" ", words, 1, words.Length - 2));
					UIProgressBar bar = slider != null ? slider.GetComponent<UIProgressBar>() : null;
					if (bar != null)
					{
						bar.value = Number(words[words.Length - 1]);
					}
					return true;
				case "show":
					Show();
					return true;
				case "quit":
					return false;
			}
		}
		catch (Exception e) when (e is IndexOutOfRangeException || e is ArgumentOutOfRangeException || e is FormatException)
		{
		}
		catch (Exception e)
		{
			// Game code run by the command (a click, a drag, a slider) failed.
			Debug.LogException(e.InnerException ?? e);
			return true;
		}
		Console.WriteLine("commands: wait <seconds> | tap <object> | drag <x> <y> <x> <y> ... | slide <object> <value> | show | quit");
		return true;
	}

	static float Number(string s)
	{
		return float.Parse(s, CultureInfo.InvariantCulture);
	}

	/// <summary>One frame; answers to earlier HTTP requests are in before it runs, so runs repeat.</summary>
	public static void Frame()
	{
		CI.Request.WaitAll(10000);
		Engine.Frame(FrameTime);
	}

	public static void Wait(float seconds)
	{
		for (int i = Mathf.RoundToInt(seconds / FrameTime); i > 0; i--)
		{
			Frame();
		}
	}

	/// <summary>The first active object of that name, or with "a/b" the child b of an object a.</summary>
	public static GameObject Find(string path)
	{
		string[] parts = path.Split(new char[] { '/' }, 2);
		foreach (Transform t in UnityEngine.Object.FindObjectsOfType<Transform>())
		{
			Transform found = t.name != parts[0] ? null : parts.Length > 1 ? t.Find(parts[1]) : t;
			if (found != null && found.gameObject.activeInHierarchy)
			{
				return found.gameObject;
			}
		}
		Console.WriteLine("(no active object " + path + ")");
		return null;
	}

	static void Drag(List<Vector2> points)
	{
		// NGUI's camera sends OnPress and OnDrag (screen pixels) to the UI collider under the touch.
		Camera camera = Camera.main;
		float z = camera != null ? camera.transform.position.z : -1000f;
		RaycastHit hit;
		GameObject ui = Physics.Raycast(new Vector3(points[0].x, points[0].y, z), Vector3.forward, out hit, Mathf.Infinity, 1 << Levels.UILayer) ? hit.collider.gameObject : null;
		Vector2 last = ScreenPoint(points[0]);
		EasyTouch.TouchDown(points[0]);
		if (ui != null)
		{
			ui.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
		}
		for (int i = 1; i < points.Count; i++)
		{
			Frame();
			EasyTouch.TouchMove(points[i]);
			Vector2 p = ScreenPoint(points[i]);
			if (ui != null)
			{
				ui.SendMessage("OnDrag", p - last, SendMessageOptions.DontRequireReceiver);
			}
			last = p;
		}
		Frame();
		EasyTouch.TouchUp();
		if (ui != null)
		{
			ui.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
		}
	}

	static Vector2 ScreenPoint(Vector2 world)
	{
		Camera camera = Camera.main;
		return camera != null ? (Vector2)camera.WorldToScreenPoint(world) : world;
	}

	static void Show()
	{
		Console.WriteLine("level " + Application.loadedLevelName + " at " + N(Time.timeSinceLevelLoad) + " s");
		foreach (UISprite sprite in UnityEngine.Object.FindObjectsOfType<UISprite>())
		{
			if (sprite.name == "Curtain")
			{
				Console.WriteLine("curtain: alpha " + N(sprite.color.a));
			}
		}
		foreach (UILabel label in UnityEngine.Object.FindObjectsOfType<UILabel>())
		{
			float alpha = label.alpha;
			for (Transform t = label.transform; t != null; t = t.parent)
			{
				UIPanel panel = t.GetComponent<UIPanel>();
				alpha *= panel != null ? panel.alpha : 1f;
			}
			Console.WriteLine("label " + PathOf(label.transform) + ": \"" + label.text + "\"" + (alpha < 1f ? " (alpha " + N(alpha) + ")" : string.Empty));
		}
		foreach (MinionBaseVehicle minion in UnityEngine.Object.FindObjectsOfType<MinionBaseVehicle>())
		{
			Console.WriteLine("minion " + minion.name + " at " + At(minion.transform.position) + (minion.FollowPath ? ", on its path" : string.Empty));
		}
		foreach (WorldSwipe swipe in UnityEngine.Object.FindObjectsOfType<WorldSwipe>())
		{
			Console.WriteLine("world: turned " + N(swipe.worldContainer.transform.eulerAngles.y));
		}
		foreach (EncounterItem card in UnityEngine.Object.FindObjectsOfType<EncounterItem>())
		{
			string portraits = string.Empty;
			foreach (UISprite p in card.portraits)
			{
				portraits += p.spriteName == string.Empty ? string.Empty : " " + p.spriteName + (p.color == Color.white ? " (white)" : p.color == Color.red ? " (red)" : " (" + p.color + ")");
			}
			bool go = card._play.transform.parent.GetComponent<UIButton>().enabled;
			Console.WriteLine("card " + card.name + ": cover at " + N(card.cover.transform.eulerAngles.y) + (go ? ", GO" : string.Empty) + (card._locked.enabled ? ", locked" : string.Empty) + ", portraits" + portraits);
		}
		Levels.ShowBattle();
	}

	static string PathOf(Transform t)
	{
		return t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name;
	}

	static string N(float f)
	{
		return Math.Round(f, 2).ToString(CultureInfo.InvariantCulture);
	}

	static string At(Vector3 p)
	{
		return "(" + N(p.x) + ", " + N(p.y) + ")";
	}
}
