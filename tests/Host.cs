using System;
using System.IO;
using Object = UnityEngine.Object;
using UnityEngine;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Starts the game as the host does, in a fresh data folder, and drives it through the
/// host's own commands.</summary>
public sealed class Host : IDisposable {
	public readonly Server.GameServer Server;

	public Host(string level, string encounter = null) {
		Server = Program.Start(Path.Combine(Path.GetTempPath(), "mothership-tests"));
		Engine.ThrowExceptions = true;
		if (encounter != null) {
			Program.SetMission(encounter);
		}
		Application.LoadLevel(level);
	}

	public void Run(params string[] commands) {
		foreach (string command in commands) {
			Program.Command(command);
		}
	}

	public static T Find<T>(string path) where T : Component {
		return Program.Find(path).GetComponent<T>();
	}

	public static MothershipVehicle Ship {
		get { return Object.FindObjectOfType<MothershipVehicle>(); }
	}

	public static HeroVehicle Hero {
		get { return Object.FindObjectOfType<HeroVehicle>(); }
	}

	/// <summary>Turns the storyteller's pages until the first hero is in place and the ports are on.</summary>
	public void StartBattle() {
		Run("wait 2");
		for (int i = 0; i < 12 && Hero == null; i++) {
			Run("tap StoryManager", "wait 1");
		}
		Run("wait 4");
	}

	/// <summary>Runs the game that long a tenth of a second at a time, looking after each step.</summary>
	public void Watch(float seconds, Action look) {
		for (float t = 0; t < seconds; t += 0.1f) {
			Run("wait 0.1");
			look();
		}
	}

	/// <summary>Taps through the message on show, a page a tap once its typing is done.</summary>
	public void ReadStory() {
		for (int i = 0; i < 40 && (GameObject.Find("StoryPanel") || GameObject.Find("TutorialStory")); i++) {
			Run("tap StoryManager", "wait 0.1");
		}
	}

	/// <summary>A finger drawn through the points, six steps a frame apart from each to the next.</summary>
	public void Drag(params Vector3[] points) {
		string command = FormattableString.Invariant($"drag {points[0].x} {points[0].y}");
		for (int leg = 1; leg < points.Length; leg++) {
			for (int i = 1; i <= 6; i++) {
				Vector3 p = Vector3.Lerp(points[leg - 1], points[leg], i / 6f);
				command += FormattableString.Invariant($" {p.x} {p.y}");
			}
		}
		Run(command);
	}

	/// <summary>Launches every ready minion at the target.</summary>
	public void FireAt(Vector3 target) {
		foreach (Port port in Ship.ports) {
			if (port.portedMinion != null) {
				Drag(port.portedMinion.transform.position, target);
			}
		}
	}

	/// <summary>Fires at the current hero until it is gone, looking after each tenth of a second;
	/// false if it still stands after the time.</summary>
	public bool KillHero(float seconds, Action look = null) {
		HeroVehicle hero = Hero;
		for (float t = 0; t < seconds && hero; t += 0.5f) {
			FireAt(hero.transform.position);
			Watch(0.5f, look ?? (() => { }));
		}
		return !hero;
	}

	public void Dispose() {
		Engine.ThrowExceptions = false;
		Server.Stop();
	}
}
