// The host's part of the scene files: builds each level by name from the game's own classes, with
// only the objects the code finds by name or its jobs need, and the prefabs it instantiates (built
// once in code, out of the scene, registered where the code loads them). A level's root objects stay
// inactive until the whole level is built, so every Awake sees its fields set, as after a scene load.
// The encounter level is in EncounterLevel.cs. Tests build a level the same way: Levels.Build(name).
using System;
using System.Collections.Generic;
using UnityEngine;

public static partial class Levels
{
	static readonly List<GameObject> _roots = new List<GameObject>();
	static UIAtlas _uiAtlas, _portraitAtlas;
	static EncounterItem _card;

	public static int UILayer { get { return LayerMask.NameToLayer("UILayer"); } }

	/// <summary>The game's own layers, as its project settings name them: 8 on, after the engine's.</summary>
	public static void NameLayers()
	{
		string[] names = { "Minion", "Mothership", "HeroProjectile", "HeroMine", "HeroShield", "UILayer" };
		for (int i = 0; i < names.Length; i++)
		{
			LayerMask.SetLayerName(8 + i, names[i]);
		}
	}

	/// <summary>Engine.LevelLoader: builds the named level, then wakes its objects.</summary>
	public static void Build(string name)
	{
		Console.WriteLine("== level " + name);
		LevelManager levels = Singleton<LevelManager>.Instance;
		Action build = name == "Splash" ? SplashLevel : name == levels.MainMenuLevelName() ? MainMenuLevel
			: name == levels.EncounterLevelName() ? (Action)EncounterLevel : null;
		if (build == null)
		{
			Console.WriteLine("(no level named " + name + ")");
			return;
		}
		if (!_portraitAtlas)
		{
			_portraitAtlas = Prefab("PortraitAtlas").AddComponent<UIAtlas>();
		}
		Resources.Register("Atlases/PortraitAtlas", _portraitAtlas.gameObject);
		build();
		GameObject[] roots = _roots.ToArray();
		_roots.Clear();
		foreach (GameObject go in roots)
		{
			go.SetActive(true);
		}
	}

	/// <summary>A root object of the level being built; it wakes once the level is built.</summary>
	public static GameObject Root(string name, float x = 0, float y = 0, float z = 0)
	{
		GameObject go = new GameObject(name);
		go.SetActive(false);
		go.transform.position = new Vector3(x, y, z);
		_roots.Add(go);
		return go;
	}

	/// <summary>A prefab root: out of the scene and kept across levels; Instantiate makes live copies.</summary>
	public static GameObject Prefab(string name)
	{
		return Engine.MakePrefab(new GameObject(name));
	}

	public static GameObject Child(GameObject parent, string name, float x = 0, float y = 0, float z = 0)
	{
		GameObject go = new GameObject(name);
		go.layer = parent.layer;
		go.transform.parent = parent.transform;
		go.transform.localPosition = new Vector3(x, y, z);
		return go;
	}

	public static UILabel Label(GameObject parent, string name, string text, float x = 0, float y = 0)
	{
		UILabel label = Child(parent, name, x, y).AddComponent<UILabel>();
		label.text = text;
		return label;
	}

	public static UISprite Sprite(GameObject parent, string name, string spriteName, float x = 0, float y = 0)
	{
		UISprite sprite = Child(parent, name, x, y).AddComponent<UISprite>();
		sprite.atlas = Atlas();
		sprite.spriteName = spriteName;
		return sprite;
	}

	/// <summary>An NGUI button on go; a click calls method on target (if given).</summary>
	public static UIButton Button(GameObject go, MonoBehaviour target = null, string method = null)
	{
		UIButton button = go.AddComponent<UIButton>();
		if (target != null)
		{
			button.onClick.Add(new EventDelegate(target, method));
		}
		return button;
	}

	/// <summary>A screen-sized collider (taps, swipes).</summary>
	public static BoxCollider ScreenCollider(GameObject go)
	{
		BoxCollider box = go.AddComponent<BoxCollider>();
		box.size = new Vector3(Screen.width, Screen.height, 1);
		return box;
	}

	/// <summary>The UI atlas: blank sprites with sizes.</summary>
	public static UIAtlas Atlas()
	{
		if (!_uiAtlas)
		{
			_uiAtlas = Prefab("UIAtlas").AddComponent<UIAtlas>();
			foreach (string name in new string[] { "curtain", "button", "lock" })
			{
				_uiAtlas.spriteList.Add(new UISpriteData { name = name, width = 64, height = 64 });
			}
			PostBattleSprites(_uiAtlas);
		}
		return _uiAtlas;
	}

	/// <summary>The camera: orthographic, one world unit a screen pixel, looking along +z.</summary>
	public static Camera MainCamera()
	{
		GameObject go = Root("Main Camera", 0, 0, -1000);
		go.tag = "MainCamera";
		Camera camera = go.AddComponent<Camera>();
		camera.orthographicSize = Screen.height / 2f;
		camera.farClipPlane = 2000;
		return camera;
	}

	public static TimeKeeper TimeKeeperObject()
	{
		return Root("TimeKeeper").AddComponent<TimeKeeper>();
	}

	/// <summary>"UI Root" with its CurtainHelper, which starts closed.</summary>
	public static GameObject UIRoot()
	{
		GameObject root = Root("UI Root");
		root.layer = UILayer;
		CurtainHelper curtain = root.AddComponent<CurtainHelper>();
		curtain.uiAtlas = Atlas();
		curtain.spriteName = "curtain";
		return root;
	}

	static void SplashLevel()
	{
		MainCamera();
		TimeKeeperObject();
		GameObject ui = UIRoot();
		Splash splash = ui.AddComponent<Splash>();
		GameObject screen = Child(ui, "Screen");
		ScreenCollider(screen);
		Button(screen, splash, "onTap");
		GameObject text = Child(ui, "LabelPanel", 0, -250);
		text.AddComponent<UIPanel>().alpha = 0f;
		Label(text, "Credits", "All rights reserved");
		Root("logo", 0, 100);
		for (int i = 1; i <= 3; i++)
		{
			Root("minion" + i, -480, 200 - 100 * i).AddComponent<MinionBaseVehicle>();
		}
	}

	static void MainMenuLevel()
	{
		MainCamera();
		// The world turns about y; the mode in front touches the detector, which asks the menu for
		// that mode's encounters.
		GameObject world = Root("World");
		Child(world, "StoryMode", 0, 0, -300).AddComponent<BoxCollider>().size = Vector3.one * 100;
		Child(world, "BattleMode", 300, 0, 0).AddComponent<BoxCollider>().size = Vector3.one * 100;
		GameObject swipe = Root("SwipeArea");
		swipe.layer = UILayer;
		ScreenCollider(swipe);
		swipe.AddComponent<WorldSwipe>().worldContainer = world;
		MainMenuEncounterSelect select = Root("EncounterSelect").AddComponent<MainMenuEncounterSelect>();
		select.itemPrefab = Card();
		select.grid = Root("Encounters", 0, 250).AddComponent<UIGrid>();
		GameObject detector = Root("Detector", 0, 0, -300);
		detector.AddComponent<BoxCollider>().size = Vector3.one * 100;
		detector.AddComponent<Rigidbody>();
		detector.AddComponent<MainMenuCollisionDetector>().mmes = select;
	}

	/// <summary>The encounter card: a cover that flips on tap (title, details), high score, scrap,
	/// three portraits, the GO button and the lock.</summary>
	static EncounterItem Card()
	{
		if (!_card)
		{
			GameObject card = Prefab("EncounterItem");
			_card = card.AddComponent<EncounterItem>();
			_card.cover = Child(card, "Cover");
			Button(_card.cover);
			Label(_card.cover, "Title", string.Empty, 0, 40);
			Label(_card.cover, "Details", string.Empty);
			Label(card, "HighScore", string.Empty, -150, -60);
			Label(card, "Scrap", string.Empty, 150, -60);
			_card.portraits = new UISprite[3];
			for (int i = 0; i < 3; i++)
			{
				_card.portraits[i] = Sprite(card, "Portrait" + (i + 1), string.Empty, -100 + 100 * i, -30);
			}
			GameObject go = Child(card, "GoButton", 250, 0);
			Button(go);
			_card._play = Label(go, "Play", "GO!");
			_card._locked = Sprite(card, "Locked", "lock", 250, 0);
		}
		return _card;
	}
}
