// The encounter level's in-game menu (InGameMenu) under its UI Root: the pause button "MenuButton",
// and the panel InGameMenu shows on pause, win and loss (its children): "MenuBackground", the
// outcome label, "RetryButton" (Play Again / Restart), "Menu" (back to the main menu), and the
// volume sliders "MusicVolume" and "SfxVolume", the names InGameMenu tells them apart by.
using System;
using DarkTonic.MasterAudio;
using UnityEngine;

public static partial class Levels
{
	static partial void AddInGameMenu(GameObject uiRoot)
	{
		InGameMenu(uiRoot);
	}

	public static void InGameMenu(GameObject uiRoot)
	{
		GameObject panel = Child(uiRoot, "InGameMenu");
		panel.AddComponent<UIPanel>().depth = 50;
		InGameMenu menu = panel.AddComponent<InGameMenu>();
		Label(Button(Child(uiRoot, "MenuButton", 440, 290), menu, "OnClick").gameObject, "Label", "||");
		Sprite(panel, "MenuBackground", "curtain").color = new Color(0, 0, 0, 0.7f);
		Label(panel, "OutcomeLabel", "Paused", 0, 150);
		Label(Button(Child(panel, "RetryButton", 0, 40), menu, "OnClick").gameObject, "Label", "Play Again");
		Label(Button(Child(panel, "Menu", 0, -40), menu, "OnClick").gameObject, "Label", "Menu");
		menu.musicVolumeGO = VolumeSlider(panel, "MusicVolume", menu, -120);
		menu.soundVolumeGO = VolumeSlider(panel, "SfxVolume", menu, -180);
	}

	static GameObject VolumeSlider(GameObject panel, string name, InGameMenu menu, float y)
	{
		GameObject go = Child(panel, name, 0, y);
		UISlider slider = go.AddComponent<UISlider>();
		slider.onChange.Add(new EventDelegate(menu, "OnValueChange"));
		// No audio is played, so the host prints the volumes a change leaves.
		slider.onChange.Add(new EventDelegate(() => Console.WriteLine("[volume] " + name + " " + slider.value
			+ ": music " + MasterAudio.PlaylistMasterVolume + ", sound " + MasterAudio.MasterVolumeLevel)));
		return go;
	}

	/// <summary>`show`: the menu background while it shows, and the wreckage of the ship.</summary>
	static void ShowInGameMenu()
	{
		GameObject background = GameObject.Find("MenuBackground");
		if (background != null)
		{
			Console.WriteLine("menu background: alpha " + F(background.GetComponent<UISprite>().color.a));
		}
		foreach (MothershipWreckage wreckage in UnityEngine.Object.FindObjectsOfType<MothershipWreckage>())
		{
			string parts = string.Empty;
			foreach (Transform part in wreckage.transform)
			{
				parts += " " + Where(part.position);
			}
			Console.WriteLine("wreckage:" + parts);
		}
	}
}
