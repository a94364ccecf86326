// The host's part of the encounter scene for the post-battle screen (EncounterLevel's
// AddPostBattleScreens hook): the "PostEncounterPanel" under "UI Root" with the summary, the
// upgrader (port buttons, trees, details, wireframe) and the repair page, named as the game's
// classes find them. Every tappable object has its own name: NextHeroButton, UpgradesTab, PortButton1-3,
// Drone, Speed1-3, Split1-3, Shield1-3, 2Hit1-3, UpgradeButton, RepairTab, RepairButton,
// RepairNextButton.
using UnityEngine;

public static partial class Levels
{
	static UILabel _statLabel;
	static UpgraderDetailStat _statRow;
	static UpgraderCircle _repairCircle;

	/// <summary>The post-battle sprites of the UI atlas: blank, with sizes.</summary>
	static void PostBattleSprites(UIAtlas atlas)
	{
		foreach (string sprite in new string[] { "panel:512:384", "circle:80:80", "ring:80:80", "arrow:24:24", "wireframe:256:256", "bar:200:20", "dead:128:64" })
		{
			string[] parts = sprite.Split(':');
			atlas.spriteList.Add(new UISpriteData { name = parts[0], width = int.Parse(parts[1]), height = int.Parse(parts[2]) });
		}
		foreach (string quality in new string[] { "nes", "snes", "ms" })
		{
			foreach (string type in new string[] { "drone", "speed", "split", "shield", "2hit" })
			{
				atlas.spriteList.Add(new UISpriteData { name = quality + "-minion-" + type, width = 64, height = 64 });
			}
		}
	}

	static partial void AddPostBattleScreens(GameObject uiRoot)
	{
		PostEncounterPanel(uiRoot);
	}

	public static void PostEncounterPanel(GameObject uiRoot)
	{
		GameObject panel = Child(uiRoot, "PostEncounterPanel");
		// The summary's "dead" stamp shakes the panel.
		panel.AddComponent<GUIShake>();
		string quality = Singleton<ResourceManager>.Instance.GetQualityString();

		// The summary page.
		GameObject page = Child(panel, "Summary");
		EncounterSummary summary = page.AddComponent<EncounterSummary>();
		summary._mainContainer = Sprite(page, "Background", "panel");
		summary._portrait = Sprite(page, "Portrait", string.Empty, -180, 100);
		summary._status = Sprite(page, "Status", "dead", -180, 100);
		summary._name = Label(page, "Name", string.Empty, 40, 150);
		summary._message = Label(page, "Obituary", string.Empty, 40, 100);
		summary._statTable = Child(page, "Stats", 0, 20).AddComponent<UITable>();
		if (!_statLabel)
		{
			_statLabel = Prefab("StatLabel").AddComponent<UILabel>();
		}
		summary._labelPrefab = _statLabel;
		summary._nextPortrait = Sprite(ButtonObject(page, "NextHeroButton", 180, -150), "NextPortrait", string.Empty);
		Label(ButtonObject(page, "UpgradesTab", -180, -150), "Label", "Upgrades");

		// The upgrader: port buttons, the trees, the details, the wireframe.
		GameObject upgrader = Child(panel, "Upgrader");
		UILabel[] portLabels = new UILabel[3];
		for (int i = 0; i < 3; i++)
		{
			GameObject port = ButtonObject(upgrader, "PortButton" + (i + 1), -300, 120 - 120 * i);
			port.AddComponent<UpgraderPortButton>().index = i;
			Sprite(port, "Sprite", quality + "-minion-drone");
			portLabels[i] = Label(port, "Label", "Port " + (i + 1), 0, -40);
		}

		UpgraderTreeBase tree = Child(upgrader, "BaseTree").AddComponent<UpgraderTreeBase>();
		tree._center = Circle(Child(tree.gameObject, "Drone"), quality + "-minion-drone", 0, 0, null);
		tree._speedBranch = Branch(tree, "Speed", 1, quality, 0, 90);
		tree._splitBranch = Branch(tree, "Split", 2, quality, 90, 0);
		tree._shieldBranch = Branch(tree, "Shield", 3, quality, 0, -90);
		tree._2HitBranch = Branch(tree, "2Hit", 4, quality, -90, 0);

		// The mothership's tree, shown for a mothership port state; inactive until then.
		GameObject repairTree = Child(upgrader, "RepairTree");
		repairTree.SetActive(false);
		Child(repairTree, "Grid").AddComponent<UIGrid>();
		if (!_repairCircle)
		{
			_repairCircle = Circle(Prefab("RepairCircle"), string.Empty, 0, 0, null);
		}
		repairTree.AddComponent<UpgraderTreeRepair>().circlePrefab = _repairCircle;

		GameObject details = Child(upgrader, "Details", 300, 0);
		Label(details, "Title", string.Empty, 0, 150);
		Label(details, "Description", string.Empty, 0, 110);
		Label(details, "Cost", string.Empty, 0, 70);
		Label(details, "UpgraderMessage", string.Empty, 0, -200);
		Label(ButtonObject(details, "UpgradeButton", 0, -150), "UpgradeAction", string.Empty);
		UpgraderDetails upgraderDetails = details.AddComponent<UpgraderDetails>();
		upgraderDetails._statsTable = Child(details, "DetailStats", 0, 30).AddComponent<UITable>();
		upgraderDetails._statsTable.sorted = true;
		if (!_statRow)
		{
			GameObject row = Prefab("Stat");
			Label(row, "Type", string.Empty, -80);
			Label(row, "From", string.Empty);
			Label(row, "To", string.Empty, 60);
			Sprite(row, "GoodBad", "arrow", 100);
			_statRow = row.AddComponent<UpgraderDetailStat>();
		}
		upgraderDetails.statPrefab = _statRow;

		UISprite wireframe = Sprite(upgrader, "Wireframe", "wireframe", -100, 0);
		UpgradeWireframe upgradeWireframe = wireframe.gameObject.AddComponent<UpgradeWireframe>();
		upgradeWireframe.rootNode = Child(wireframe.gameObject, "Core").transform;
		upgradeWireframe.portLabels = portLabels;
		Label(ButtonObject(upgrader, "RepairTab", -300, -250), "Label", "Repair");

		// The repair page.
		page = Child(panel, "Repair");
		RepairView repair = page.AddComponent<RepairView>();
		repair._mothershipHealthBar = Sprite(page, "HealthBar", "bar", 0, 150);
		repair._mothershipHealthBar.width = 200;
		repair._wireframeSprite = Sprite(page, "RepairWireframe", "wireframe");
		repair._healthAmount = Label(page, "HealthAmount", string.Empty, 0, 120);
		repair._scrapCount = Label(page, "ScrapCount", string.Empty, 200, 150);
		repair._upgraderMessage = Label(page, "RepairMessage", string.Empty, 0, -200);
		Label(ButtonObject(page, "RepairButton", -180, -150), "Label", "Repair");
		repair._nextPortraitSprite = Sprite(ButtonObject(page, "RepairNextButton", 180, -150), "NextPortrait", string.Empty);

		panel.AddComponent<PostEncounterPanel>();
	}

	/// <summary>A button with its own sprite (the widget NGUI colours and hides).</summary>
	static GameObject ButtonObject(GameObject parent, string name, float x, float y)
	{
		return Widget(Child(parent, name, x, y), "button");
	}

	static GameObject Widget(GameObject go, string spriteName)
	{
		UISprite sprite = go.AddComponent<UISprite>();
		sprite.atlas = Atlas();
		sprite.spriteName = spriteName;
		Button(go);
		return go;
	}

	/// <summary>An upgrader circle on go: its own sprite and button, a "Ring" and an "Icon".</summary>
	static UpgraderCircle Circle(GameObject go, string icon, int type, int level, UpgraderCircle from)
	{
		Widget(go, "circle");
		Sprite(go, "Ring", "ring");
		Sprite(go, "Icon", icon);
		UpgraderCircle circle = go.AddComponent<UpgraderCircle>();
		circle.typeContext = type;
		circle.levelContext = level;
		circle._parent = from;
		return circle;
	}

	/// <summary>A branch of three circles going out from the center, levels 0-2.</summary>
	static UpgraderCircle[] Branch(UpgraderTreeBase tree, string title, int type, string quality, float dx, float dy)
	{
		UpgraderCircle[] branch = new UpgraderCircle[3];
		for (int i = 0; i < 3; i++)
		{
			branch[i] = Circle(Child(tree.gameObject, title + (i + 1), dx * (i + 1), dy * (i + 1)), quality + "-minion-" + title.ToLower(), type, i, i == 0 ? tree._center : branch[i - 1]);
		}
		return branch;
	}
}
