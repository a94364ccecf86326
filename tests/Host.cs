using System;
using System.IO;
using UnityEngine;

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

	public void Dispose() {
		Engine.ThrowExceptions = false;
		Server.Stop();
	}
}
