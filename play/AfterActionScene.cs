// The start's builder of the after-action report scene "AfterActionReportUI": the report's three screens (team report,
// skill points, perks) with the texts, bars and buttons that AfterActionReport dereferences, and the Facebook message
// box.
using UnityEngine;

public static class AfterActionScene
{
	// what the perk icon's atlas holds: every sprite that the perk screen shows
	static readonly string[] perkSprites =
	{
		"BC_Icons_grenade", "BC_Icons_flashbang", "BC_Icons_hold", "UI_ICON_cover_full", "BC_Icons_catch", "UI_Icon_suppressingFire",
		"BC_Icons_arrowNext", "UI_ICON_marksman", "BC_Icon_firstShot", "BC_Icons_moralBoost", "BC_Icons_drawFire", "BC_Icons_sniper",
		"BC_Icons_ghost", "BC_Icons_large_med", "BC_Icons_stabilize", "BC_Icons_regeneration", "UI_ICON_suppressingFire",
		"UI_ICON_cover_half", "BC_Icons_surprise"
	};

	public static void Build()
	{
		GameObject root = new GameObject("AfterActionReport");
		// The root starts inactive so that the AfterActionReport added next gets no Awake or
		// OnEnable while its fields are still null. It wakes only at the SetActive(true) at the
		// end of Build.
		root.SetActive(false);
		AfterActionReport aar = root.AddComponent<AfterActionReport>();
		Transform t = root.transform;

		aar.topLeftText = Child<TextMesh>(t, "TopLeftText");
		aar.factionText = Child<TextMesh>(t, "FactionText");
		aar.usaFlag = Child<UISprite>(t, "Flag");
		aar.gameModeText = Child<TextMesh>(t, "GameModeText");
		// Each button object gets an NGUI_GenericButton aimed at root. The continue button's text
		// is a child named Text under that button.
		GameObject continueButton = Button(t, "ContinueButton", root);
		aar.tContinueText = Child<TextMesh>(continueButton.transform, "Text");
		GameObject saveQuitButton = Button(t, "SaveQuitButton", root);
		GameObject replayButton = Button(t, "ReplayButton", root);
		GameObject facebookButton = Button(t, "FacebookButton", root);
		// The colliders are added to the four top-level buttons after those buttons exist. The
		// array keeps the order continue, save-and-quit, replay, Facebook. The message-box and
		// stat buttons get no collider here.
		aar.buttonColliders = new Collider[] { continueButton.AddComponent<BoxCollider>(), saveQuitButton.AddComponent<BoxCollider>(), replayButton.AddComponent<BoxCollider>(), facebookButton.AddComponent<BoxCollider>() };

		Transform team = Child(t, "TeamReport").transform;
		aar.teamReportScreen = team.gameObject;
		aar.tSuccessFail = Child<TextMesh>(team, "SuccessFail");
		// Four star sprites, Star0 to Star3, all direct children of the team screen.
		aar.tStars = new UISprite[4];
		for (int n = 0; n < 4; n++)
		{
			aar.tStars[n] = Child<UISprite>(team, "Star" + n);
		}
		aar.tXpGained = Child<TextMesh>(team, "XpGained");
		aar.sXPIcon = Child<UISprite>(team, "XpIcon");
		aar.tSilvEarned = Child<TextMesh>(team, "SilverEarned");
		aar.sSilverIcon = Child<UISprite>(team, "SilverIcon");
		aar.tEnemiesKilled = Child<TextMesh>(team, "EnemiesKilled");
		aar.tTimeTaken = Child<TextMesh>(team, "TimeTaken");
		aar.tSoldiersWounded = Child<TextMesh>(team, "SoldiersWounded");
		aar.tSoldiersCritical = Child<TextMesh>(team, "SoldiersCritical");
		// Rows makes Soldier0 to Soldier3 under the team screen, and each Each call below gives
		// one child per row. So index i of every t-array belongs to the same soldier row, and a
		// changed row count changes every array's length together.
		Transform[] men = Rows(team, "Soldier", 4);
		aar.tMugFlats = Each<UITexture>(men, "Mug");
		aar.tManNames = Each<TextMesh>(men, "Name");
		aar.tClassAndLevels = Each<TextMesh>(men, "ClassAndLevel");
		aar.tCurrLevels = Each<TextMesh>(men, "CurrLevel");
		aar.tNextLevels = Each<TextMesh>(men, "NextLevel");
		aar.tLevelUps = Each<TextMesh>(men, "LevelUp");
		aar.tXpBars = Each<UISprite>(men, "XpBar");
		aar.tSexyLines = Each<UISprite>(men, "SexyLine");
		aar.tTickMarks = Each<UISprite>(men, "TickMark");
		aar.tGreenBlocks = Each<UISprite>(men, "GreenBlock");
		aar.tConsumableUsed1 = Each<UISprite>(men, "Consumable1");
		aar.tConsumableUsed2 = Each<UISprite>(men, "Consumable2");
		aar.tConsumableCost = Each<TextMesh>(men, "ConsumableCost");
		aar.tConsumableCostIcon = Each<UISprite>(men, "ConsumableCostIcon");

		Transform skill = Child(t, "StatUpgrades").transform;
		aar.statUpgradeScreen = skill.gameObject;
		aar.sMugFlat = Child<UITexture>(skill, "Mug");
		aar.sManName = Child<TextMesh>(skill, "Name");
		aar.sClassAndLevel = Child<TextMesh>(skill, "ClassAndLevel");
		aar.sCurrLevel = Child<TextMesh>(skill, "CurrLevel");
		aar.sNextLevel = Child<TextMesh>(skill, "NextLevel");
		aar.sLevelUp = Child<TextMesh>(skill, "LevelUp");
		aar.sXpBar = Child<UISprite>(skill, "XpBar");
		aar.sManSexyLine = Child<UISprite>(skill, "SexyLine");
		aar.sManTickMark = Child<UISprite>(skill, "TickMark");
		aar.sManGreenBlock = Child<UISprite>(skill, "GreenBlock");
		aar.sSkillPointsRemaining = Child<TextMesh>(skill, "SkillPointsRemaining");
		aar.sKills = Child<TextMesh>(skill, "Kills");
		aar.sAssists = Child<TextMesh>(skill, "Assists");
		aar.sDamageTaken = Child<TextMesh>(skill, "DamageTaken");
		aar.sSpecialActions = Child<TextMesh>(skill, "SpecialActions");
		// one row a stat, in the order of the buttons' index: reaction, accuracy, speed, health, special, evasion
		Transform[] stats = Rows(skill, "Stat", 6);
		aar.sSkillNames = Each<TextMesh>(stats, "Name");
		aar.sSkillAmounts = Each<TextMesh>(stats, "Amount");
		aar.sSkillBars = Each<UISprite>(stats, "Bar");
		aar.sSexyLines = Each<UISprite>(stats, "SexyLine");
		aar.sTickMarks = Each<UISprite>(stats, "TickMark");
		aar.sGreenBlocks = Each<UISprite>(stats, "GreenBlock");
		// Each stat row gets a plus and a minus button whose name carries the row index after a
		// comma, e.g. Plus,2 for the third row (speed). Since a tap sends the button's name, the
		// index reaches the report inside that string.
		for (int k = 0; k < 6; k++)
		{
			Button(stats[k], "Plus," + k, root);
			Button(stats[k], "Minus," + k, root);
		}

		Transform perks = Child(t, "Perks").transform;
		aar.perksViewScreen = perks.gameObject;
		aar.pMugFlat = Child<UITexture>(perks, "Mug");
		aar.pManName = Child<TextMesh>(perks, "Name");
		aar.pClassAndLevel = Child<TextMesh>(perks, "ClassAndLevel");
		aar.pCurrLevel = Child<TextMesh>(perks, "CurrLevel");
		aar.pNextLevel = Child<TextMesh>(perks, "NextLevel");
		aar.pLevelUp = Child<TextMesh>(perks, "LevelUp");
		aar.pXpBar = Child<UISprite>(perks, "XpBar");
		aar.pManSexyLine = Child<UISprite>(perks, "ManSexyLine");
		aar.pManTickMark = Child<UISprite>(perks, "ManTickMark");
		aar.pManGreenBlock = Child<UISprite>(perks, "ManGreenBlock");
		// Five dots, Dot0 to Dot4, directly under the perk screen.
		aar.pSexyDots = new UISprite[5];
		for (int d = 0; d < 5; d++)
		{
			aar.pSexyDots[d] = Child<UISprite>(perks, "Dot" + d);
		}
		aar.perkIcon = Child<UISprite>(perks, "PerkIcon");
		// The icon gets a built atlas holding every name in perkSprites, so any of those names can
		// be set as its sprite.
		aar.perkIcon.atlas = PerkAtlas();
		aar.perkName = Child<TextMesh>(perks, "PerkName");
		aar.perkDesc = Child<TextMesh>(perks, "PerkDesc");
		aar.perkLevel = Child<TextMesh>(perks, "PerkLevel");
		aar.pSexyLine = Child<UISprite>(perks, "SexyLine");

		// The message box's children and buttons are made while it is still active, then it is
		// hidden. Its OK and Cancel buttons report to root, like the others.
		GameObject box = Child(t, "MessageBox");
		aar.messageBox = box;
		aar.facebookMessage = Child<TextMesh>(box.transform, "Message");
		aar.fbButtons = new GameObject[] { Button(box.transform, "FacebookOKButton", root), Button(box.transform, "FacebookCancelButton", root) };
		box.SetActive(false);

		// what Unity's deserialiser leaves in the serialised fields the scene doesn't set, then the scene wakes up
		Serialization.FillNulls(aar, 0);
		// Switching the root on wakes AfterActionReport with every field set above already filled.
		root.SetActive(true);
	}

	// the atlas of the perk icon: its sprites' inner rectangles, which the perk screen sizes the icon by
	static UIAtlas PerkAtlas()
	{
		// The atlas holder stays inactive; the atlas is only read through the icon's reference to
		// it.
		GameObject go = new GameObject("PerkAtlas");
		go.SetActive(false);
		UIAtlas atlas = go.AddComponent<UIAtlas>();
		foreach (string name in perkSprites)
		{
			UIAtlas.Sprite sprite = new UIAtlas.Sprite();
			sprite.name = name;
			// Every sprite gets the same 64 by 64 inner rectangle at the origin, so the icon is
			// sized alike whichever perk sprite is shown.
			sprite.inner = new Rect(0f, 0f, 64f, 64f);
			atlas.spriteList.Add(sprite);
		}
		return atlas;
	}

	// a button of the report: a tap sends ButtonPressed(its name) to the report
	static GameObject Button(Transform parent, string name, GameObject report)
	{
		NGUI_GenericButton button = Child<NGUI_GenericButton>(parent, name);
		button.target = report;
		return button.gameObject;
	}

	/// <summary>
	/// Makes count children named name plus an index from 0, returned in that order. For example,
	/// Rows(team, "Soldier", 4) gives Soldier0 to Soldier3.
	/// </summary>
	static Transform[] Rows(Transform parent, string name, int count)
	{
		Transform[] rows = new Transform[count];
		for (int i = 0; i < count; i++)
		{
			rows[i] = Child(parent, name + i).transform;
		}
		return rows;
	}

	// a child of the given name in each row
	static T[] Each<T>(Transform[] rows, string name) where T : Component
	{
		// The result has one entry per row, in the rows' order; each entry is a new child of that
		// name on its row.
		T[] items = new T[rows.Length];
		for (int i = 0; i < rows.Length; i++)
		{
			items[i] = Child<T>(rows[i], name);
		}
		return items;
	}

	/// <summary>
	/// A new, bare GameObject parented to parent; nothing else is set on it.
	/// </summary>
	static GameObject Child(Transform parent, string name)
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent;
		return go;
	}

	/// <summary>
	/// Makes the child and returns the added component of type T rather than the object; callers
	/// reach the object through its gameObject.
	/// </summary>
	static T Child<T>(Transform parent, string name) where T : Component
	{
		return Child(parent, name).AddComponent<T>();
	}
}
