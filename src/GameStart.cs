/*
 * Builds the whole game scene in code at load time: BuildWorld makes the world, services,
 * templates and GameManager; BuildMenus then adds the menus and reads the prefab parent and
 * GameManager that BuildWorld left in the static fields. Everything is made under an inactive
 * root, so no component wakes before its fields are set. Load then detaches the listed managers so
 * they wake first and in list order, detaches the inactive menus, activates the root, and
 * activates the menus last. The small helpers create named children at local positions and attach
 * sprites, colliders and message routing.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game's scene, built in code: everything is made under an inactive root and wired, then it is
/// activated so Awake, OnEnable and Start run in hierarchy order, as in a loaded scene.
/// </summary>
public static partial class GameStart {
	/// <summary>
	/// Written by BuildWorld and read by BuildMenus.
	/// </summary>
	static GameManager s_gameManager;
	static Transform s_prefabs;
	/// <summary>
	/// Managers to be made top-level, in wake order; cleared at each Load.
	/// </summary>
	static readonly List<Transform> s_topLevel = new List<Transform>();

	/// <summary>
	/// The ring radius in world units: the ship sits at y = -275, the wall's circle is 245 and the
	/// beams are 245 long.
	/// </summary>
	const float RADIUS = 275f;

	[RuntimeInitializeOnLoadMethod]
	public static void Load() {
		GameObject root = new GameObject("Scene");
		// Switched off before anything is added, so no Awake or OnEnable runs on half-wired
		// components.
		root.SetActive(false);
		s_topLevel.Clear();
		BuildWorld(root.transform);
		BuildMenus(root.transform);
		// Managers kept across scene loads are top-level objects: the services wake first, the menus last.
		foreach (Transform t in s_topLevel) t.SetParent(null, false);
		// includeInactive is needed because the root is still inactive.
		Transform menus = root.GetComponentInChildren<MenuManager>(true).transform;
		// Deactivated before detaching so it does not wake on detach, then switched on after the
		// root, so the menus wake after the world and GameManager.
		menus.gameObject.SetActive(false);
		menus.SetParent(null, false);
		root.SetActive(true);
		menus.gameObject.SetActive(true);
	}

	static GameObject Obj(string name, Transform parent, float x = 0f, float y = 0f) {
		GameObject go = new GameObject(name);
		// worldPositionStays false makes x and y local to the parent, at z = 0.
		go.transform.SetParent(parent, false);
		go.transform.localPosition = new Vector3(x, y, 0f);
		return go;
	}

	static T Add<T>(string name, Transform parent, float x = 0f, float y = 0f) where T : Component {
		return Obj(name, parent, x, y).AddComponent<T>();
	}

	static tk2dTextMesh Label(string name, Transform parent, float x, float y, string text = "") {
		tk2dTextMesh t = Add<tk2dTextMesh>(name, parent, x, y);
		t.text = text;
		return t;
	}

	static tk2dUIItem Button(string name, Transform parent, float x, float y, Component target, string clickMethod, float w = 120f, float h = 60f) {
		tk2dUIItem item = Add<tk2dUIItem>(name, parent, x, y);
		// The box is w × h, centred on the button.
		item.gameObject.AddComponent<BoxCollider2D>().size = new Vector2(w, h);
		item.sendMessageTarget = target.gameObject;
		item.SendMessageOnClickMethodName = clickMethod;
		// For UIBase targets the button also sends ButtonDown and ButtonUp on press and release.
		if (target is UIBase) {
			item.SendMessageOnDownMethodName = "ButtonDown";
			item.SendMessageOnUpMethodName = "ButtonUp";
		}
		return item;
	}

	// A placeholder sprite named after its art, on a new object or on the given one.
	static T Art<T>(string name, Transform parent, float x = 0f, float y = 0f) where T : tk2dBaseSprite {
		T s = Add<T>(name, parent, x, y);
		// The sprite's name is also the object's name.
		s.SetSprite(name);
		return s;
	}

	static tk2dSprite Art(string name, Transform parent, float x = 0f, float y = 0f) {
		return Art<tk2dSprite>(name, parent, x, y);
	}

	/// <summary>
	/// Adds a sprite to the component's own object and tags it, "Untagged" unless given.
	/// </summary>
	static T Skin<T>(T c, string sprite, string tag = "Untagged") where T : Component {
		c.gameObject.AddComponent<tk2dSprite>().SetSprite(sprite);
		c.tag = tag;
		return c;
	}

	static CircleCollider2D Circle(Component c, float radius, float y = 0f) {
		CircleCollider2D col = c.gameObject.AddComponent<CircleCollider2D>();
		col.radius = radius;
		col.offset = new Vector2(0f, y);
		// Every collider made here is a trigger; y offsets the circle along local y.
		col.isTrigger = true;
		return col;
	}

	// A beam's collider: from the object along its local up (toward the centre) for the given length.
	static void Beam(Component c, float length) {
		BoxCollider2D col = c.gameObject.AddComponent<BoxCollider2D>();
		col.size = new Vector2(30f, length);
		// Offsetting by half the length makes the box run from the object's origin to length along
		// local y: for 245, from 0 to 245.
		col.offset = new Vector2(0f, length * 0.5f);
		col.isTrigger = true;
	}

	static T Shot<T>(Transform prefabs, float radius = 12f) where T : BulletBase {
		// The template, its sprite and its object all take the bullet type's name, tagged Bullet.
		T b = Skin(Add<T>(typeof(T).Name, prefabs), typeof(T).Name, "Bullet");
		if (radius > 0f) Circle(b, radius);
		else Beam(b, RADIUS - 30f);
		return b;
	}

	/// <summary>
	/// The default position (0, -RADIUS) is the ship's place on the ring; the burst sprite sits 30
	/// units up the gun.
	/// </summary>
	static T Gun<T>(string name, Transform player, GameObject bullet, float delay, float x = 0f, float y = -RADIUS) where T : WeaponBase {
		T w = Skin(Add<T>(name, player, x, y), "ship");
		w.m_bulletPrefab = bullet;
		w.m_spawnDelay = delay;
		w.m_burstSprite = Art("ship_burst", w.transform, 0f, 30f);
		return w;
	}

	static GameObject Rock<T>(Transform prefabs, Shield shield) where T : Enemy {
		// Every meteor type shares the meteor01 sprite, the Enemy tag, a 25-unit circle and the
		// one shield template.
		T e = Skin(Add<T>(typeof(T).Name, prefabs), "meteor01", "Enemy");
		Circle(e, 25f);
		e.m_shieldPrefab = shield.gameObject;
		return e.gameObject;
	}

	static ParticleUnscaledTimer Particles(string name, Transform parent, float x = 0f, float y = 0f) {
		return Add<ParticleSystem>(name, parent, x, y).gameObject.AddComponent<ParticleUnscaledTimer>();
	}

	static List<E> Clips<E>(out List<AudioClip> clips, out List<string> paths, string folder, float seconds) {
		List<E> types = new List<E>();
		clips = new List<AudioClip>();
		paths = new List<string>();
		// One clip per enum value in enum order, so index i in types, clips and paths refers to
		// the same value; for example 0.3 s gives 13230 mono samples at 44100 Hz, with the path
		// /Audio/SFX/<value>.ogg.
		foreach (E e in Enum.GetValues(typeof(E))) {
			types.Add(e);
			clips.Add(AudioClip.Create(e.ToString(), (int)(44100 * seconds), 1, 44100, false));
			paths.Add("/Audio/" + folder + "/" + e + ".ogg");
		}
		return types;
	}

	static EnemyData Meteor(ENEMY_TYPE type, int speed, int maxCount = 1, int shieldChance = 0, int maxShields = 0) {
		// Meteors spawn 1 to maxCount at a time; the defaults give one at a time and no shields.
		return new EnemyData { m_enemyType = type, m_multiSpawnRange = new RangeValueInt(1, maxCount), m_speed = speed,
			m_shieldChance = shieldChance, m_maxShieldCount = maxShields };
	}

	static LevelData Level(int target, float minDelay, float maxDelay, params EnemyData[] meteors) {
		return new LevelData { m_targetScore = target, m_spawnDelayRange = new RangeValueFloat(minDelay, maxDelay),
			m_enemyDataList = new List<EnemyData>(meteors) };
	}

	static void BuildWorld(Transform root) {
		Transform prefabs = s_prefabs = Obj("Prefabs", root).transform;
		// Stays inactive even after the root is switched on, so templates under it never run.
		prefabs.gameObject.SetActive(false);

		// Rank r needs 5r exp; medals at the odd ranks 3..33, power-ups at the even ranks 2..20.
		PlayerData data = Add<PlayerData>("PlayerData", root);
		s_topLevel.Add(data.transform);
		data.m_expReqList = new int[60];
		for (int i = 0; i < data.m_expReqList.Length; i++) data.m_expReqList[i] = 5 * (i + 1);
		data.m_badgeReqList = new int[16];
		for (int i = 0; i < data.m_badgeReqList.Length; i++) data.m_badgeReqList[i] = 3 + 2 * i;

		// Services after PlayerData (its Start hears the online score): sign-ins, store and ads start as they wake.
		foreach (Type service in new[] { typeof(PlayFabManager), typeof(GSManager), typeof(FBManager), typeof(AdManager), typeof(IAPManager) })
			s_topLevel.Add(Obj(service.Name, root).AddComponent(service).transform);

		AudioManager audio = Add<AudioManager>("AudioManager", root);
		s_topLevel.Add(audio.transform);
		AudioMapper mapper = audio.m_mapper = audio.gameObject.AddComponent<AudioMapper>();
		mapper.m_audioManager = audio;
		audio.m_sfxSource = audio.gameObject.AddComponent<AudioSource>();
		audio.m_bgmSource = audio.gameObject.AddComponent<AudioSource>();
		// Only the music source loops; the effects source plays once per clip.
		audio.m_bgmSource.loop = true;
		audio.m_loopObject = Obj("Loops", audio.transform);
		// The out parameters fill the manager's clip lists and the mapper's path lists in one
		// pass, keeping both in the same order.
		audio.m_sfxTypeList = Clips<SFX>(out audio.m_sfxList, out mapper.m_sfxPathList, "SFX", 0.3f);
		audio.m_bgmTypeList = Clips<BGM>(out audio.m_bgmList, out mapper.m_bgmPathList, "BGM", 60f);
		audio.m_loopTypeList = Clips<SFX_LOOP>(out audio.m_loopList, out mapper.m_loopPathList, "Loop", 1f);

		CameraManager cams = Add<CameraManager>("CameraManager", root);
		cams.m_camera = Add<Camera>("Main Camera", cams.transform);
		cams.m_camera.tag = "MainCamera";
		// Placed at z = -10, facing the world at z = 0; the MainCamera tag lets Camera.main find
		// it.
		cams.m_camera.transform.localPosition = new Vector3(0f, 0f, -10f);
		cams.m_camera2d = cams.m_camera.gameObject.AddComponent<tk2dCamera>();

		// Effects: the laser's lightning wakes before EffectManager, which colours it in Awake.
		GameObject bolt = Art("eft_power_light", prefabs).gameObject;
		GameObject glow = Art<tk2dSlicedSprite>("eft_card_lightling_glow", prefabs).gameObject;
		GameObject spot = Art("eft_card_lightling_corner", prefabs).gameObject;
		// Each lightning controller shares the three effect templates, one thickness and one start
		// point at the origin.
		Func<string, Transform, LightningController> lightning = (name, parent) => {
			LightningController l = Add<LightningController>(name, parent);
			l.m_boltPrefab = bolt;
			l.m_glowPrefab = glow;
			l.m_spotPrefab = spot;
			l.m_boltRoot = Obj("Bolts", l.transform).transform;
			l.m_thickScale = new List<float> { 1f };
			l.m_startPosList = new List<Vector2> { Vector2.zero };
			return l;
		};
		LightningController laser = lightning("LaserLightning", root);
		EffectManager fx = Add<EffectManager>("EffectManager", root);
		fx.m_laserLightning = laser;
		// The chain lightning controller is a template under Prefabs; the laser's is a live
		// object.
		fx.m_lightningControllerPrefab = lightning("ChainLightning", prefabs).gameObject;
		BurstEffect burst = Add<BurstEffect>("BurstEffect", prefabs);
		burst.m_burstSprite = Art("eft_burst", burst.transform);
		burst.m_particle = Add<ParticleSystem>("Particle", burst.transform);
		burst.m_particle2 = Add<ParticleSystem>("BulletParticle", burst.transform);
		fx.m_burstPrefab = burst.gameObject;
		fx.m_laserDeadPrefab = Art("eft_laser_dead", prefabs).gameObject;
		fx.m_trackerPrefab = Art<tk2dTiledSprite>("eft_tracker", prefabs).gameObject;
		fx.m_powerUpParticle = Add<ParticleSystem>("PowerUpParticle", fx.transform);

		// The world: centred on the origin, shaken by hits.
		Transform world = Obj("World", root).transform;
		BackgroundManager bg = Add<BackgroundManager>("Background", world);
		bg.m_particleTimers = new[] { Particles("Stars", bg.transform), Particles("Dust", bg.transform) };
		RotatingEffect rings = Add<RotatingEffect>("Rings", bg.transform);
		rings.m_trans = new[] { Art("bg_ring1", rings.transform).transform, Art("bg_ring2", rings.transform).transform,
			Art("bg_ring3", rings.transform).transform };
		bg.m_rotatingEffects = new[] { rings };
		Transform circle = Art("circle", world).transform;

		Wall wall = Skin(Add<Wall>("Wall", world), "wall");
		// The wall's trigger circle is RADIUS - 30 = 245, inside the ring.
		Circle(wall, RADIUS - 30f);
		wall.m_rotSprite = Art("wall_rot", wall.transform);
		wall.m_shieldSprite = Art("wall_shield", wall.transform);
		wall.m_slowMoSprite = Art("wall_slowmo_lines", wall.transform);
		wall.m_particle = Particles("WallParticle", wall.transform);

		// Meteors, one prefab per ENEMY_TYPE in order, sharing the shield prefab.
		Shield shield = Skin(Add<Shield>("Shield", prefabs), "shield");
		Circle(shield, 45f);
		EnemySpawner spawner = Skin(Add<EnemySpawner>("Spawner", world), "spawner", "Spawner");
		Circle(spawner, 30f);
		spawner.m_enemyPrefabs = new List<GameObject> { Rock<Enemy>(prefabs, shield), Rock<EnemySin>(prefabs, shield),
			Rock<EnemySpiral>(prefabs, shield), Rock<EnemySplit>(prefabs, shield) };

		// Bullets: round shots, and beams reaching from the ring to the spawner.
		GameObject basicShot = Shot<BulletBasic>(prefabs).gameObject;
		BulletChaser chaser = Shot<BulletChaser>(prefabs);
		chaser.m_tracker = Art<tk2dTiledSprite>("eft_tracker", chaser.transform);
		BulletShockwave bomb = Shot<BulletShockwave>(prefabs);
		bomb.m_shockwave = Art("eft_shockwave", bomb.transform).gameObject.AddComponent<Shockwave>();
		bomb.m_shockwave.gameObject.AddComponent<tk2dSpriteAnimator>();
		// The shockwave's trigger circle starts with radius 0.
		Circle(bomb.m_shockwave, 0f);

		// The player: the root turns, the ship sits on the ring below the centre at zero turn.
		Player player = Skin(Add<Player>("Player", world), "player_ring", "PlayerRing");
		// The ring's own 30-unit circle is offset to the ship's position at (0, -275); the Ship
		// child, tagged Player, has a 60-unit circle of its own.
		Circle(player, 30f, -RADIUS);
		Transform pt = player.transform;
		player.m_centerPoint = Obj("Ship", pt, 0f, -RADIUS).transform;
		player.m_centerPoint.tag = "Player";
		Circle(player.m_centerPoint, 60f);
		WeaponBasic basic = player.m_basicWeapon = Gun<WeaponBasic>("BasicWeapon", pt, basicShot, 0.2f);
		basic.m_speed = 360f;
		player.m_highlightArea = Art("ship_highlight", basic.transform, 0f, 60f);
		player.m_shipTrail = Add<ParticleSystem>("ShipTrail", basic.transform, 0f, -20f);
		player.m_machineWeapon = Gun<WeaponBasic>("MachineGun", pt, basicShot, 0.1f);
		player.m_machineWeapon.m_speed = 700f;
		player.m_chaserWeapon = Gun<WeaponChaser>("ChaserWeapon", pt, chaser.gameObject, 0.3f);
		player.m_chaserWeapon.m_speed = 400f;
		// A radius of 0 makes the lightning shot a beam; its target point lies 245 units up the
		// gun, toward the centre.
		player.m_lightningWeapon = Gun<WeaponLightning>("LightningWeapon", pt, Shot<BulletLightning>(prefabs, 0f).gameObject, 0.05f);
		player.m_lightningWeapon.m_targetPoint = Obj("Target", player.m_lightningWeapon.transform, 0f, RADIUS - 30f).transform;
		player.m_laserWeapon = Gun<WeaponLaser>("LaserWeapon", pt, Shot<BulletLaser>(prefabs, 0f).gameObject, 0.15f);
		player.m_shockwaveWeapon = Gun<WeaponShockwave>("ShockwaveWeapon", pt, bomb.gameObject, 0.4f);
		player.m_shockwaveWeapon.m_speed = 400f;
		player.m_shockwaveWeapon.m_shockwaveMaxRadius = 120f;
		player.m_shotgunWeapon = Gun<WeaponShotgun>("ShotgunWeapon", pt, basicShot, 0.35f);
		player.m_shotgunWeapon.m_speed = 500f;
		player.m_chainLightningWeapon = Gun<WeaponChainLightning>("ChainLightningWeapon", pt, Shot<BulletChainLightning>(prefabs).gameObject, 0.3f);
		player.m_chainLightningWeapon.m_speed = 500f;
		player.m_chainLightningWeapon.m_chain = 2;
		// Mirror images a third of the ring either side; a died particle for the ship and each mirror.
		player.m_otherWeaponList = new List<WeaponBase>();
		player.m_diedParticles = new ParticleSystem[3];
		for (int i = 0; i < 3; i++) {
			player.m_diedParticles[i] = Add<ParticleSystem>("DiedParticle", pt);
			if (i == 0) continue;
			// ±RADIUS × 0.866 and RADIUS × 0.5 give (±238.2, 137.5), the ring points 120° either
			// side of the ship at (0, -275); index 0 adds only the ship's died particle, and 1 and
			// 2 add one with each mirror.
			WeaponBasic mirror = Gun<WeaponBasic>("MirrorWeapon", pt, basicShot, 0.2f, (i == 1 ? 1f : -1f) * RADIUS * 0.866f, RADIUS * 0.5f);
			mirror.m_speed = 360f;
			player.m_otherWeaponList.Add(mirror);
		}

		PowerUp power = Add<PowerUp>("PowerUp", world);
		Circle(power, 40f);
		power.m_powerSprite = Art("powerup_icon", power.transform);
		power.m_glowEft = Art("powerup_glow", power.transform);

		// Levels advance on meteors spawned; every kind is out by level 3.
		LevelManager levels = Add<LevelManager>("LevelManager", root);
		levels.m_levelList = new List<LevelData> {
			Level(0, 0.9f, 1.3f, Meteor(ENEMY_TYPE.NORMAL, 90)),
			Level(8, 0.8f, 1.2f, Meteor(ENEMY_TYPE.NORMAL, 100, 2), Meteor(ENEMY_TYPE.SIN_WAVE, 90)),
			Level(20, 0.8f, 1.1f, Meteor(ENEMY_TYPE.NORMAL, 100, 2, 30, 2), Meteor(ENEMY_TYPE.SIN_WAVE, 90),
				Meteor(ENEMY_TYPE.SPIRAL, 70), Meteor(ENEMY_TYPE.SPLITTER, 90)),
			Level(40, 0.7f, 1f, Meteor(ENEMY_TYPE.NORMAL, 120, 3, 40, 3), Meteor(ENEMY_TYPE.SIN_WAVE, 100, 2, 20, 1),
				Meteor(ENEMY_TYPE.SPIRAL, 80, 2), Meteor(ENEMY_TYPE.SPLITTER, 100, 1, 30, 1)),
			Level(70, 0.6f, 0.9f, Meteor(ENEMY_TYPE.NORMAL, 140, 3, 50, 4), Meteor(ENEMY_TYPE.SIN_WAVE, 120, 2, 30, 2),
				Meteor(ENEMY_TYPE.SPIRAL, 90, 2), Meteor(ENEMY_TYPE.SPLITTER, 120, 2, 40, 2)) };

		// Powers unlock at the even ranks 2..20 (machine gun, metal wall and time slow first); tiers II and III 20 and 40 ranks later.
		PowerUpManager powers = Add<PowerUpManager>("PowerUpManager", root);
		powers.m_powerUp = power;
		powers.m_firstSpawnTurn = 3;
		powers.m_minSpawnTurn = 6;
		powers.m_maxSpawnTurn = 10;
		powers.m_maxPowerTier = 3;
		powers.m_tierIncrement = 20;
		powers.m_powerDurations = new[] { 8f, 10f, 12f };
		powers.m_powerDescs = new[] { "A lightning beam burns every meteor in its path.", "Fires a rapid stream of shots.",
			"Two mirror ships fire beside yours.", "Shots burst into a shockwave that breaks nearby meteors.",
			"Fires three shots in a spread.", "Each hit jumps on to the farthest meteors.", "Shots chase the nearest meteor.",
			"A laser pierces every meteor in its line.", "The wall takes no damage.", "Slows down the meteors." };
		int count = (int)POWER_UP_TYPE.TOTAL;
		// Descriptions and unlock ranks are listed in POWER_UP_TYPE order; names come from the
		// enum itself, up to TOTAL.
		powers.m_powerUnlocks = new[] { 18, 2, 14, 12, 8, 16, 10, 20, 4, 6 };
		powers.m_powerNames = new string[count];
		// Underscores become spaces, so a value such as A_B shows as "A B".
		for (int i = 0; i < count; i++) powers.m_powerNames[i] = ((POWER_UP_TYPE)i).ToString().Replace('_', ' ');

		// Stored for BuildMenus, which hands GameManager its game menu.
		GameManager gm = s_gameManager = Add<GameManager>("GameManager", root);
		gm.m_radius = RADIUS;
		gm.m_player = player;
		gm.m_wall = wall;
		gm.m_spawner = spawner;
		gm.m_levelManager = levels;
		gm.m_powerUpManager = powers;
		gm.m_bgManager = bg;
		gm.m_worldRoot = world;
		gm.m_circleRoot = circle;
		Transform hud = gm.transform;
		// The HUD hangs under GameManager: the score at y 540, the level text 60 below it, and
		// arrows ±110 beside the ship's spot.
		gm.m_scoreLabel = Label("ScoreLabel", hud, 0f, 540f, "0");
		gm.m_levelLabel = Add<UnityEngine.UI.Text>("LevelLabel", gm.m_scoreLabel.transform, 0f, -60f);
		gm.m_instructionSprite = Art("instruction_finger", hud);
		gm.m_instructionLabel = Label("InstructionLabel", gm.m_instructionSprite.transform, 0f, 90f, "TOUCH AND DRAG").transform;
		gm.m_directionalRoot = Obj("Directional", hud);
		Art("arrow_left", gm.m_directionalRoot.transform, -110f, -RADIUS);
		Art("arrow_right", gm.m_directionalRoot.transform, 110f, -RADIUS);
		gm.m_gameoverOverlay = Art("gameover_overlay", hud);
		// The game-over overlay is red at 60 % and starts inactive.
		gm.m_gameoverOverlay.color = new Color(1f, 0f, 0f, 0.6f);
		gm.m_gameoverOverlay.gameObject.SetActive(false);
	}
}
