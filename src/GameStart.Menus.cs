/*
 * Builds every menu under one MenuManager object and wires each menu component's fields to the
 * sprites, labels and buttons made for it. Positions are local, with the origin at the screen
 * centre, y 640 at the top edge and -640 at the bottom. Each menu and sub-page is deactivated as
 * it is made, so it starts unseen and its Awake waits until it is first shown. Buttons call their
 * menu by message name, so a click name must match a method on that menu component. BuildMenus
 * reads s_prefabs and s_gameManager, so BuildWorld must run before it.
 */
using UnityEngine;
using UnityEngine.UI;

public static partial class GameStart {
	/// <summary>
	/// Makes a tk2dSprite with no sprite chosen, unlike Art, which names one.
	/// </summary>
	static tk2dSprite Spr(string name, Transform parent, float x = 0f, float y = 0f) {
		return Add<tk2dSprite>(name, parent, x, y);
	}

	// A button is its own sprite, with an optional text label as a child.
	static tk2dUIItem Btn(string name, Transform parent, float x, float y, Component target, string click, string text = null, float w = 240f, float h = 90f) {
		// The sprite goes on the button's own object, so SpriteOf on the result gives the button's
		// sprite; the label, when given, is a child at the button's centre.
		tk2dUIItem item = Button(name, parent, x, y, target, click, w, h);
		item.gameObject.AddComponent<tk2dSprite>();
		if (text != null) Label("Label", item.transform, 0f, 0f, text);
		return item;
	}

	/// <summary>
	/// Returns null if the object has no tk2dSprite; every object made by Btn has one.
	/// </summary>
	static tk2dSprite SpriteOf(Component c) {
		return c.GetComponent<tk2dSprite>();
	}

	/// <summary>
	/// Deactivates and returns the same component, so a call can wrap a creation inside an
	/// assignment; the object stays inactive when the scene root is switched on.
	/// </summary>
	static T Hidden<T>(T c) where T : Component {
		c.gameObject.SetActive(false);
		return c;
	}

	/// <summary>
	/// A sub-page is an empty, inactive child that the menu shows when needed.
	/// </summary>
	static Transform Page(string name, Transform parent) {
		return Hidden(Obj(name, parent).transform);
	}

	// A screen in front of the menus whose dimming takes the touches that would reach the menus below.
	static void Cover(Component screen, Component dim) {
		// z = -1 sets the screen nearer the camera, which sits at z = -10, than its siblings at z
		// = 0; the 720×1280 box covers the whole screen.
		screen.transform.localPosition = new Vector3(0f, 0f, -1f);
		dim.gameObject.AddComponent<BoxCollider2D>().size = new Vector2(720f, 1280f);
	}

	static void BuildMenus(Transform root) {
		// Set by BuildWorld: the inactive parent for templates, so copies can be made without the
		// template itself ever waking.
		Transform prefabs = s_prefabs;

		MenuManager mm = Add<MenuManager>("MenuManager", root);
		Transform ui = mm.transform;
		// includeInactive must be true because the scene root is still inactive here; the only
		// Camera under it is the main camera, which also becomes the UI camera.
		mm.m_uiCamera = root.GetComponentInChildren<Camera>(true).gameObject.AddComponent<tk2dUICamera>();
		// Starts hidden and fully transparent black.
		mm.m_overlay = Hidden(Spr("Overlay", ui));
		mm.m_overlay.color = new Color(0f, 0f, 0f, 0f);
		// A screen-sized collider, disabled until the menu code turns it on.
		mm.m_inputCollider = Add<BoxCollider2D>("InputCollider", ui);
		mm.m_inputCollider.size = new Vector2(720f, 1280f);
		mm.m_inputCollider.enabled = false;

		// Main menu
		MainMenu main = mm.m_mainMenu = Hidden(Add<MainMenu>("MainMenu", ui));
		Transform t = main.transform;
		main.m_logoSprite = Spr("Logo", t, 0f, 420f);
		main.m_rankLabel = Label("RankLabel", t, 0f, 260f);
		// Settings, leaderboard and achievement buttons are 140×140 with no text; their icons are
		// child sprites.
		main.m_playButton = SpriteOf(Btn("PlayButton", t, 0f, 0f, main, "PlayButtonClicked", "PLAY", 260f, 260f));
		main.m_settingButton = SpriteOf(Btn("SettingsButton", t, -220f, -420f, main, "SettingButtonClicked", null, 140f, 140f));
		main.m_leaderboardButton = SpriteOf(Btn("LeaderboardButton", t, 0f, -420f, main, "LeaderboardButtonClicked", null, 140f, 140f));
		main.m_leaderboardIcon = Spr("Icon", main.m_leaderboardButton.transform);
		main.m_achievementButton = SpriteOf(Btn("AchievementsButton", t, 220f, -420f, main, "AchievementButtonClicked", null, 140f, 140f));
		main.m_achievementIcon = Spr("Icon", main.m_achievementButton.transform);

		// In-game overlay: the power-up icon slides in at the bottom, its name above it
		GameMenu game = mm.m_gameMenu = Hidden(Add<GameMenu>("GameMenu", ui));
		// GameManager needs the in-game menu, so the reference is handed across here.
		s_gameManager.m_gameMenu = game;
		// The icon is placed at the GameMenu's m_powerOnScreenY as it stands now, its field
		// default, since Awake has not run; the Bottom anchor pins it to the bottom edge.
		game.m_powerIcon = Spr("PowerUpIcon", Obj("Bottom", game.transform, 0f, -640f).transform, 0f, game.m_powerOnScreenY);
		game.m_powerUpLabel = Label("PowerUpLabel", game.m_powerIcon.transform, 0f, 80f);

		// End menu; the leaderboard hangs under an anchor at the top edge (its Start reads the parent's y as half the screen)
		EndMenu end = mm.m_endMenu = Hidden(Add<EndMenu>("EndMenu", ui));
		t = end.transform;
		LeaderboardUI lb = end.m_leaderboardUI = Add<LeaderboardUI>("LeaderboardUI", Obj("LeaderboardAnchor", t, 0f, 640f).transform);
		end.m_gameOverLabel = Label("GameOverLabel", t, 0f, 450f, "GAME OVER");
		// The best score is a child of the game-over label, 60 units below it, so moving the title
		// moves both.
		end.m_bestScoreLabel = Label("BestScoreLabel", end.m_gameOverLabel.transform, 0f, -60f);
		end.m_scoreTitle = Label("ScoreTitle", t, 0f, 220f, "SCORE");
		end.m_scoreLabel = Label("ScoreLabel", end.m_scoreTitle.transform, 0f, -60f);
		// The new-best badge starts hidden, 200 units right of the score value.
		end.m_newBestSprite = Hidden(Spr("NewBest", end.m_scoreTitle.transform, 200f, -60f));
		Label("NewBestLabel", end.m_newBestSprite.transform, 0f, 0f, "NEW BEST");
		// NewHighscoreUI sits on the badge and is given the rays sprite under it.
		end.m_newBestSprite.gameObject.AddComponent<NewHighscoreUI>().m_rotateSprite = Spr("Rays", end.m_newBestSprite.transform);
		end.m_bottomAnchor = Obj("BottomAnchor", t, 0f, -640f).transform;
		end.m_restartButton = Btn("RestartButton", t, 0f, -327f, end, "RestartButtonClicked", "RESTART", 300f, 100f);
		// The exp bar and the three bottom buttons share LowerRoot, so a move or hide of that
		// object applies to all of them.
		Transform low = end.m_lowerRoot = Obj("LowerRoot", t).transform;
		// The exp bar is a UI Image nested in its background image.
		end.m_expBarBg = Add<Image>("ExpBarBg", low, 0f, -440f);
		end.m_expBar = Add<Image>("ExpBar", end.m_expBarBg.transform);
		end.m_quitButton = Btn("QuitButton", low, -220f, -560f, end, "QuitButtonClicked", null, 140f, 140f);
		end.m_rateButton = Btn("RateButton", low, 0f, -560f, end, "RateButtonClicked", null, 140f, 140f);
		end.m_removeAdsButton = Btn("RemoveAdsButton", low, 220f, -560f, end, "RemoveAdsButtonClicked", null, 140f, 140f);
		end.m_removeAdIcon = Spr("Icon", end.m_removeAdsButton.transform);

		// Leaderboard: tabs, three visible rows in a scroll area, the "more" button with the mask below it
		t = lb.transform;
		tk2dUIToggleButtonGroup tabs = lb.m_tabGroup = Add<tk2dUIToggleButtonGroup>("Tabs", t, 0f, -90f);
		// The group reports a tab change by sending OnToggleGroupChanged to LeaderboardUI.
		tabs.sendMessageTarget = lb.gameObject;
		tabs.SendMessageOnChangeMethodName = "OnToggleGroupChanged";
		string[] tabNames = { "GlobalTab", "AroundTab", "FriendsTab" }, tabTexts = { "GLOBAL", "AROUND ME", "FRIENDS" };
		tk2dUIToggleButton[] toggles = new tk2dUIToggleButton[3];
		for (int i = 0; i < 3; i++)
			toggles[i] = Btn(tabNames[i], tabs.transform, (i - 1) * 230f, 0f, lb, null, tabTexts[i], 220f, 70f).gameObject.AddComponent<tk2dUIToggleButton>();
		tabs.ToggleBtns = toggles;
		lb.m_scrollArea = Add<tk2dUIScrollableArea>("ScrollArea", t, 0f, -160f);
		// The same Content object is both the scroll area's container and the leaderboard's row
		// parent.
		lb.m_contentRoot = lb.m_scrollArea.contentContainer = Obj("Content", lb.m_scrollArea.transform).transform;
		lb.m_moreBtnSprite = SpriteOf(Btn("MoreButton", t, 0f, -330f, lb, "MoreButtonClicked", "MORE", 200f, 50f));
		lb.m_masking = Add<tk2dUIMask>("Mask", t, 0f, -360f);
		// The loading sprite and the connect button share the spot at y -220 and both start
		// hidden.
		lb.m_loadingSprite = Hidden(Spr("Loading", t, 0f, -220f)).gameObject;
		lb.m_fbConnectButton = Hidden(Btn("FBConnectButton", t, 0f, -220f, lb, "FBConnectButtonClicked", "CONNECT FACEBOOK", 400f, 80f)).gameObject;
		// The row template lives under the inactive Prefabs object; name is a UI Text while rank
		// and score are tk2d text meshes.
		LeaderboardContentUI row = Add<LeaderboardContentUI>("LeaderboardRow", prefabs);
		row.m_baseSprite = row.gameObject.AddComponent<tk2dSprite>();
		row.m_rank = Label("Rank", row.transform, -260f, 0f);
		row.m_name = Add<Text>("Name", row.transform, -60f, 0f);
		row.m_score = Label("Score", row.transform, 260f, 0f);
		lb.m_contentPrefab = row.gameObject;

		// Rank-up screen over the end menu (a sibling, so it can finish hiding itself after the end menu goes)
		RankUpMenu up = end.m_rankUpMenu = Hidden(Add<RankUpMenu>("RankUpMenu", ui));
		t = up.transform;
		up.m_overlay = Spr("Overlay", t);
		// Cover adds the full-screen collider to the overlay and moves the rank-up screen to z =
		// -1; the overlay is then dimmed to 80 %.
		Cover(up, up.m_overlay);
		up.m_overlay.color = new Color(0f, 0f, 0f, 0.8f);
		up.m_rankTitle = Label("RankTitle", t, 0f, 260f, "LEVEL UP");
		Transform ranks = Obj("Ranks", t, 0f, 120f).transform;
		up.m_rankLabel = Label("RankLabel", ranks, 0f, 0f);
		// Both rank labels sit at the same point under Ranks.
		up.m_rankLabel2 = Label("RankLabel2", ranks, 0f, 0f);
		up.m_unlockLabel = Label("UnlockLabel", t, 0f, -60f);
		up.m_powerIcon = Spr("PowerUpIcon", t, 0f, -200f);
		// The medal, power icon and unlock particle all share the spot at y -200.
		up.m_badge = Spr("Medal", t, 0f, -200f).gameObject.AddComponent<RankBadge>();
		up.m_unlockParticle = Particles("UnlockParticle", t, 0f, -200f);
		up.m_unlockParticle.m_autoSimulate = false;

		// Pause menu
		PauseMenu pause = mm.m_pauseMenu = Hidden(Add<PauseMenu>("PauseMenu", ui));
		t = pause.transform;
		pause.m_pauseTitle = Label("PauseTitle", t, 0f, 420f, "PAUSED");
		pause.m_topScoreLabel = Label("TopScoreLabel", t, 0f, 340f);
		// The audio button's icon is a separate child sprite.
		pause.m_audioButton = SpriteOf(Btn("MusicButton", t, -120f, -460f, pause, "AudioButtonClicked", null, 140f, 140f));
		pause.m_audioIcon = Spr("Icon", pause.m_audioButton.transform);
		pause.m_quitButton = SpriteOf(Btn("QuitButton", t, 120f, -460f, pause, "QuitButtonClicked", null, 140f, 140f));

		// Revive menu
		ReviveMenu revive = mm.m_reviveMenu = Hidden(Add<ReviveMenu>("ReviveMenu", ui));
		t = revive.transform;
		revive.m_title = Label("ReviveTitle", t, 0f, 350f, "CONTINUE?");
		revive.m_scoreLabel = Label("ScoreLabel", t, 0f, 260f);
		revive.m_adsButton = Btn("ReviveAdButton", t, 0f, 0f, revive, "AdsButtonClicked", "WATCH AD", 320f, 120f);
		revive.m_freeLabel = Label("FreeLabel", t, 0f, -110f, "FREE");
		revive.m_cancelButton = Btn("CancelButton", t, 0f, -350f, revive, "CancelButtonClicked", "NO THANKS");

		// Settings: a title and back button over one page at a time
		SettingMenu set = mm.m_settingMenu = Hidden(Add<SettingMenu>("SettingMenu", ui));
		t = set.transform;
		set.m_settingTitle = Label("SettingTitle", t, 0f, 540f);
		set.m_backButton = SpriteOf(Btn("BackButton", t, -280f, 540f, set, "BackButtonClicked", null, 100f, 100f));
		// Six buttons are stacked from y 300 in steps of 130 (300, 170, … -350); each click name
		// is its name plus "ButtonClicked", for example RestoreButtonClicked.
		Transform page = Page("RootPage", t);
		set.m_rootMenu = page.gameObject;
		string[] names = { "Credits", "FollowUs", "Collection", "PowerUps", "ChangeName", "Restore" };
		string[] texts = { "CREDITS", "FOLLOW US", "COLLECTION", "POWER UPS", "CHANGE NAME", "RESTORE PURCHASES" };
		for (int i = 0; i < names.Length; i++)
			Btn(names[i] + "Button", page, 0f, 300f - i * 130f, set, names[i] + "ButtonClicked", texts[i], 400f, 100f);
		// Index 5 is the Restore button only because the page's children are exactly these six
		// buttons in creation order.
		set.m_restoreButton = page.GetChild(5).gameObject;
		page = Page("CreditsPage", t);
		set.m_creditSubMenu = page.gameObject;
		Label("CreditsLabel", page, 0f, 200f, "A GAME BY EXAMPLE STUDIO");
		page = Page("FollowUsPage", t);
		set.m_followUsSubMenu = page.gameObject;
		Btn("FacebookButton", page, 0f, 200f, set, "FacebookPageButtonClicked", "FACEBOOK", 400f, 100f);
		Btn("TwitterButton", page, 0f, 60f, set, "TwitterButtonClicked", "TWITTER", 400f, 100f);
		Btn("InstagramButton", page, 0f, -80f, set, "InstagramButtonClicked", "INSTAGRAM", 400f, 100f);
		set.m_collectionSubMenu = Page("CollectionPage", t).gameObject;
		// Medals are laid out from (-210, 300), offset (140, -140) per step.
		set.m_collectionRoot = Obj("Medals", set.m_collectionSubMenu.transform, -210f, 300f).transform;
		set.m_badgeOffset = new Vector2(140f, -140f);
		// The badge template is a bare sprite under Prefabs with a RankBadge added.
		set.m_badgePrefab = Spr("RankBadge", prefabs).gameObject;
		set.m_badgePrefab.AddComponent<RankBadge>();
		set.m_powerSubMenu = Page("PowerUpsPage", t).gameObject;
		set.m_powerRoot = Obj("Icons", set.m_powerSubMenu.transform, -160f, 300f).transform;
		set.m_powerIconOffset = new Vector2(160f, -160f);
		GameObject iconObj = Add<tk2dUIItem>("PowerIcon", prefabs).gameObject; // no message target: SettingMenu listens to the item's events
		// A 120×120 collider makes the icon touchable.
		iconObj.AddComponent<BoxCollider2D>().size = new Vector2(120f, 120f);
		PowerIcon icon = iconObj.AddComponent<PowerIcon>();
		icon.m_sprite = icon.gameObject.AddComponent<tk2dSprite>();
		// The tier label sits 75 units below the icon.
		icon.m_levelLabel = Label("Tier", icon.transform, 0f, -75f);
		set.m_iconPrefab = icon.gameObject;
		page = Page("ChangeNamePage", t);
		set.m_changeNameSubMenu = page.gameObject;
		set.m_infoLabel = Label("InfoLabel", page, 0f, 0f);
		set.m_confirmChangeNameButton = Btn("ConfirmNameButton", page, 0f, -150f, set, "ConfirmChangeNameButtonClicked", "CONFIRM").gameObject;
		// The name canvas starts hidden and holds the current-name Text and the InputField.
		set.m_changeNameCanvas = Hidden(Add<Canvas>("ChangeNameCanvas", t));
		set.m_currentNameLabel = Add<Text>("CurrentName", set.m_changeNameCanvas.transform, 0f, 280f);
		set.m_nameInput = Add<InputField>("NameInput", set.m_changeNameCanvas.transform, 0f, 150f);

		// Popup: its own sprite is the dimming overlay; one of three panels shows at a time
		PopupMenu pop = mm.m_popupMenu = Hidden(Add<PopupMenu>("PopupMenu", ui));
		t = pop.transform;
		// The popup's own sprite is dimmed to 60 %, and Cover(pop, pop) puts the full-screen
		// collider on that same object.
		pop.gameObject.AddComponent<tk2dSprite>().color = new Color(0f, 0f, 0f, 0.6f);
		Cover(pop, pop);
		page = Page("StandardPopup", t);
		pop.m_standardPopup = page.gameObject;
		pop.m_frame = Spr("Frame", page);
		pop.m_descLabel = Label("DescLabel", page, 0f, 120f);
		// Both buttons get an empty label so the label objects exist; includeInactive is needed to
		// fetch them because the page is hidden.
		pop.m_confirmButton = Btn("YesButton", page, -150f, -150f, pop, "ConfirmButtonClicked", "", 220f, 90f);
		pop.m_confirmLabel = pop.m_confirmButton.GetComponentInChildren<tk2dTextMesh>(true);
		pop.m_cancelButton = Btn("NoButton", page, 150f, -150f, pop, "CancelButtonClicked", "", 220f, 90f);
		pop.m_cancelLabel = pop.m_cancelButton.GetComponentInChildren<tk2dTextMesh>(true);
		// The price canvas starts hidden inside the standard popup.
		pop.m_uiCanvas = Hidden(Add<Canvas>("PriceCanvas", page));
		pop.m_priceLabel = Add<Text>("PriceLabel", pop.m_uiCanvas.transform, 0f, 0f);
		page = Page("InfoPopup", t);
		pop.m_infoPopup = page.gameObject;
		pop.m_smallDescLabel = Label("SmallDescLabel", page, 0f, 0f);
		page = Page("PowerPopup", t);
		pop.m_powerPopup = page.gameObject;
		pop.m_powerIcon = Spr("PowerUpIcon", page, 0f, 200f);
		pop.m_powerTitleLabel = Label("PowerTitleLabel", page, 0f, 90f);
		pop.m_powerDescLabel = Label("PowerDescLabel", page, 0f, 10f);
		pop.m_powerDurationLabel = Label("PowerDurationLabel", page, 0f, -70f);
		// OK on the power popup reuses CancelButtonClicked; no field keeps it.
		Btn("CloseButton", page, 0f, -200f, pop, "CancelButtonClicked", "OK", 220f, 90f);
	}
}
