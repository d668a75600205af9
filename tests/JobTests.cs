// One test per job of the game (launch, a round, levels, meteor kinds, power-ups, pause, revive, end of round, audio,
// the return reminder), each through the game's own start as the host drives it: frames, taps, touches, the back key
// and app pause.
using System;
using System.Linq;
using GoogleMobileAds.Api;
using GooglePlayGames;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class JobTests {
    /// <summary>
    /// Looked up through Instance on every read rather than cached, so a test that opens a second
    /// GameHost reads whatever Instance returns after that launch.
    /// </summary>
    static PlayerData Data { get { return MonoSingleton<PlayerData>.Instance; } }
    static MenuManager Menus { get { return MonoSingleton<MenuManager>.Instance; } }
    static AudioSource Music { get { return MonoSingleton<AudioManager>.Instance.m_bgmSource; } }
    static int Score { get { return Singleton<GameSession>.Instance.GetScore(); } }

    // Runs frames until done() (true) or the time is up (false).
    static bool Until(Func<bool> done, float seconds) {
        // done is checked before each frame and once more after the loop, so a condition met on
        // the last frame still counts; time is counted in FrameStep units, so 1 second is about 60
        // frames.
        for (float t = 0f; t < seconds && !done(); t += EngineHost.FrameStep) EngineHost.Frame();
        return done();
    }

    // Launch, tap Play and put the finger on the ship.
    static GameHost Play(GameHost game = null) {
        game = game ?? new GameHost();
        // The wait before tapping matters: the launch test shows that PlayButton is refused until
        // the audio is ready.
        game.Wait(1f);
        game.Tap("PlayButton");
        game.Wait(0.5f);
        // Putting the finger on the ship is what starts the round, since a touch elsewhere starts
        // nothing, as the round test checks.
        game.TouchShip();
        return game;
    }

    // Drags the ship each frame onto a power-up, else under the meteor nearest the wall, until done() or the time is up.
    static bool Steer(GameHost game, Func<bool> done, float seconds) {
        for (float t = 0f; t < seconds && !done(); t += EngineHost.FrameStep) {
            PowerUp p = Object.FindObjectOfType<PowerUp>();
            // Meteors not yet appeared, already dead, or 240 or more from the centre are skipped,
            // and of the rest the one farthest out is taken.
            Enemy e = Object.FindObjectsOfType<Enemy>().Where(m => m.IsAppeared && !m.IsDied && m.transform.position.magnitude < 240f)
                .OrderByDescending(m => m.transform.position.magnitude).FirstOrDefault();
            Vector3 aim = p != null ? p.transform.position : e != null ? e.transform.position : Vector3.zero;
            if (aim == Vector3.zero) EngineHost.Frame(); else game.Touch(aim.normalized * 275f);
        }
        return done();
    }

    [Fact]
    public void LaunchShowsMainMenuRankAndStartsServices() {
        string data;
        using (GameHost first = new GameHost()) {
            data = first.DataPath;
            // No frame has run yet, and at that point the rank label must read as null.
            Assert.Null(first.Label("RankLabel"));
            // Five experience points are enough for rank 2, which the second launch must show as
            // LEVEL 2.
            Data.GainExp(5);
        }
        // Passing the same DataPath makes the second launch read what the first one stored there.
        using (GameHost game = new GameHost(data)) {
            game.Wait(1f);
            foreach (string b in new[] { "PlayButton", "SettingsButton", "LeaderboardButton", "AchievementsButton" }) Assert.True(GameHost.Touchable(b), b);
            Assert.Equal("LEVEL 2", game.Label("RankLabel"));
            Assert.True(MonoSingleton<GSManager>.Instance.IsAuthenticated);
            Assert.True(Facebook.Unity.FB.IsInitialized);
            Assert.True(MonoSingleton<PlayFabManager>.Instance.IsLoggedIn);
            Assert.True(MonoSingleton<IAPManager>.Instance.IsInitialized());
            Assert.True(MonoSingleton<AdManager>.Instance.IsVideoAdReady);
            Assert.Contains("AdMob interstitial loaded", game.Log.ToString());
            game.Tap("PlayButton"); // refused until the audio is ready
            Assert.Equal(MENU_STATE.GAMEPLAY, Menus.MenuState);
        }
    }

    [Fact]
    public void TouchStartsRoundShotScoresPassingMeteorEndsIt() {
        using (GameHost game = new GameHost()) {
            game.Wait(1f);
            game.Tap("PlayButton");
            game.Touch(new Vector3(200f, 0f, 0f)); // not on the ship: nothing starts
            game.Wait(3f);
            Assert.Empty(Object.FindObjectsOfType<Enemy>());
            // The finger must lift first, because EngineHost.Touch makes a fresh press edge only
            // when nothing is held.
            game.Release();
            game.TouchShip();
            game.Touch(new Vector3(0f, 275f, 0f));
            // The ship must follow a held touch to within one unit, here to (0, 275), straight
            // above the centre.
            Assert.InRange(Vector3.Distance(GameObject.FindGameObjectWithTag("Player").transform.position, new Vector3(0f, 275f, 0f)), 0f, 1f);
            Assert.True(Until(() => Object.FindObjectsOfType<Enemy>().Length > 0, 3f));
            // With the ship above the centre, a shot towards the centre has a clearly negative y
            // velocity.
            Assert.True(Until(() => Object.FindObjectsOfType<BulletBase>().Any(b => b.Velocity.y < -1f), 1f)); // shots fly to the centre
            Assert.True(Steer(game, () => Score == 1, 10f));
            Assert.Equal("1", game.Label("ScoreLabel"));
            Assert.True(Until(() => GameHost.Touchable("CancelButton"), 15f)); // the ship stays: a meteor passes the wall, the round ends
        }
    }

    [Fact]
    public void LevelLabelRisesAndNewRoundStartsAtLevelOne() {
        using (GameHost game = Play()) {
            Assert.Equal("LEVEL 1", game.Label("LevelLabel"));
            Assert.True(Steer(game, () => game.Label("LevelLabel") == "LEVEL 2", 15f));
            Assert.True(Steer(game, () => Object.FindObjectOfType<EnemySin>() != null, 10f)); // level 2's meteors
            Assert.True(Until(() => GameHost.Touchable("CancelButton"), 15f));
            game.Tap("CancelButton");
            // Tap is retried each frame until it reports success, and only then is the menu state
            // checked, because && skips the second test while Tap fails.
            Assert.True(Until(() => game.Tap("RestartButton") && Menus.MenuState == MENU_STATE.GAMEPLAY, 10f)); // a new round
            game.TouchShip();
            Assert.Equal("LEVEL 1", game.Label("LevelLabel"));
        }
    }

    [Fact]
    public void MeteorKindsSplitterClonesAndShieldReflects() {
        using (GameHost game = Play()) {
            bool sin = false, spiral = false, split = false, clones = false, reflected = false, shieldFar = false, overCap = false;
            LevelManager levels = Object.FindObjectOfType<LevelManager>();
            var given = new System.Collections.Generic.HashSet<Enemy>();
            // maxCap is the largest shield cap of any level, the bound that raised must exceed.
            int raised = 0, maxCap = levels.m_levelList.Max(l => l.m_enemyDataList.Max(d => d.m_maxShieldCount));
            // Steer's own result is ignored: the flags are gathered over up to 60 seconds and each
            // is asserted afterwards.
            Steer(game, () => {
                Enemy[] all = Object.FindObjectsOfType<Enemy>();
                sin |= all.OfType<EnemySin>().Any();
                spiral |= all.OfType<EnemySpiral>().Any();
                split |= all.OfType<EnemySplit>().Any();
                clones |= all.Count(e => e.IsClone) >= 2;
                // shieldFar notes a meteor more than 180 from the centre whose shield still has
                // its collider enabled.
                shieldFar |= all.Any(e => e.GetComponentInChildren<Shield>() is Shield s && s.GetComponent<Collider2D>().enabled && e.transform.position.magnitude > 180f);
                // A positive dot product of velocity and position means a shot moving away from
                // the centre, the reverse of how the ship's shots fly, so the shot was turned
                // back.
                reflected |= Object.FindObjectsOfType<BulletBasic>().Any(b => Vector2.Dot(b.Velocity, b.transform.position) > 0f);
                // a meteor given a shield holds a slot of the level's cap until it goes, also after its shield dropped
                overCap |= all.Count(e => e.HasShield()) > levels.GetLevelData().m_enemyDataList.Max(d => d.m_maxShieldCount);
                // given.Add succeeds only for a meteor not already counted, so each shielded
                // meteor adds one while it keeps its shield; removing those that lost it lets a
                // later shield on the same meteor count again.
                raised += all.Count(e => e.HasShield() && given.Add(e));
                given.RemoveWhere(e => !e.HasShield());
                return sin && spiral && split && clones && reflected && raised > maxCap;
            }, 60f);
            Assert.False(shieldFar, "shield drops at its distance");
            // a spiral never drops its shield (EnemySpiral.Update skips Enemy.Update), so no level gives it one
            Assert.DoesNotContain(levels.m_levelList.SelectMany(l => l.m_enemyDataList), d => d.m_enemyType == ENEMY_TYPE.SPIRAL && d.m_shieldChance > 0);
            Assert.False(overCap, "shield cap");
            Assert.True(raised > maxCap, "dropped shields' slots come back when their meteors go: " + raised);
            Assert.True(sin && spiral && split, "meteor kinds");
            Assert.True(clones, "splitter clones");
            Assert.True(reflected, "shield reflects");
        }
    }

    [Fact]
    public void PowerUpAppearsOppositeIsCollectedAndExpires() {
        using (GameHost game = new GameHost()) {
            Data.GainExp(5); // rank 2 unlocks the machine gun
            Play(game);
            Player player = Object.FindObjectOfType<Player>();
            Assert.True(Steer(game, () => Object.FindObjectOfType<PowerUp>() != null, 20f));
            Vector3 power = Object.FindObjectOfType<PowerUp>().transform.position, ship = GameObject.FindGameObjectWithTag("Player").transform.position;
            // A dot product near -1 means the power-up lies on the opposite side of the centre
            // from the ship, and the 0.01 margin allows roughly 8 degrees either way.
            Assert.InRange(Vector2.Dot(((Vector2)power).normalized, ((Vector2)ship).normalized), -1.01f, -0.99f);
            Assert.True(Steer(game, () => player.Weapon == player.m_machineWeapon, 2f)); // the ship moved over it
            Assert.Null(Object.FindObjectOfType<PowerUp>());
            Assert.Equal("MACHINE GUN I", game.Label("PowerUpLabel"));
            tk2dSprite icon = Menus.m_gameMenu.m_powerIcon;
            float alpha = 1f;
            // The first clause only records the lowest icon alpha seen while waiting for the
            // weapon to go back to the basic gun.
            Assert.True(Steer(game, () => (alpha = Math.Min(alpha, icon.color.a)) >= 0f && player.Weapon == player.m_basicWeapon, 10f));
            Assert.True(alpha < 0.5f, "warning flash");
            Assert.True(Until(() => !icon.gameObject.activeSelf, 1f));
        }
    }

    [Fact]
    public void PauseShowsBestMusicToggleKeptResumeAndQuit() {
        string data;
        using (GameHost game = new GameHost()) {
            data = game.DataPath;
            // The best score is set before the round so the pause menu has a known value to show.
            Data.SetTopScore(7);
            Play(game);
            game.Release();
            game.Wait(0.5f); // a brief lift does not pause
            Assert.False(GameHost.Touchable("MusicButton"));
            // After 1.1 seconds off the screen in all, the pause menu must be up.
            game.Wait(0.6f);
            Assert.Equal("BEST: 7", game.Label("TopScoreLabel"));
            Assert.True(Music.isPlaying);
            game.Tap("MusicButton");
            Assert.False(Music.isPlaying);
            Assert.Equal("iconaudiooff", Menus.m_pauseMenu.m_audioIcon.CurrentSpriteName);
            game.TouchShip();
            Assert.Equal(MENU_STATE.GAMEPLAY, Menus.MenuState);
            game.Release();
            game.Wait(1.2f);
            game.Tap("QuitButton");
            game.Wait(0.5f);
            Assert.True(GameHost.Touchable("PlayButton"));
            // Quitting to the main menu shows the interstitial once.
            Assert.Equal(1, InterstitialAd.ShownCount);
        }
        // Relaunching on the same data must bring the music setting back as off, both in the audio
        // manager and in the pause menu's icon.
        using (GameHost game = new GameHost(data)) {
            Assert.False(MonoSingleton<AudioManager>.Instance.GetMusicOn());
            Assert.Equal("iconaudiooff", Menus.m_pauseMenu.m_audioIcon.CurrentSpriteName);
        }
    }

    [Fact]
    public void ReviveKeepsScoreThenSecondGameOverEnds() {
        using (GameHost game = Play()) {
            Assert.True(Steer(game, () => Score >= 2, 15f));
            Assert.True(Until(() => GameHost.Touchable("ReviveAdButton"), 15f));
            // The score is taken while the revive menu is up, and it must be unchanged after
            // reviving.
            int score = Score;
            Assert.Equal("SCORE: " + score, Menus.m_reviveMenu.m_scoreLabel.text);
            game.Tap("ReviveAdButton");
            Assert.Equal(MENU_STATE.GAMEPLAY, Menus.MenuState);
            Assert.Equal(score, Score);
            game.Release();
            game.TouchShip(); // the revived round goes on from a touch on the ship
            // With no more steering, the revived round must leave gameplay again within 20
            // seconds.
            Assert.True(Until(() => Menus.MenuState != MENU_STATE.GAMEPLAY, 20f));
            game.Wait(0.5f);
            // This time the round goes straight to the end menu, which offers Restart and no
            // second revive.
            Assert.Equal(MENU_STATE.END_MENU, Menus.MenuState);
            Assert.True(GameHost.Touchable("RestartButton"));
            Assert.False(GameHost.Touchable("ReviveAdButton"));
        }
    }

    [Fact]
    public void EndMenuScoreBestAndRankUp() {
        using (GameHost game = Play()) {
            Assert.True(Steer(game, () => Score >= 6, 20f)); // 5 exp makes rank 2
            Assert.True(Until(() => GameHost.Touchable("CancelButton"), 15f));
            game.Tap("CancelButton");
            int score = Score;
            EndMenu end = Menus.m_endMenu;
            Assert.Equal(score.ToString(), end.m_scoreLabel.text);
            Assert.True(end.m_newBestSprite.gameObject.activeInHierarchy);
            Assert.Equal(score, Data.GetTopScore());
            Assert.True(Data.GetRank() >= 2);
            Assert.Equal(1, InterstitialAd.ShownCount); // the first end of a launch
            Assert.True(Until(() => end.m_rankUpMenu.gameObject.activeSelf, 2f));
            Assert.Equal("MACHINE GUN I Unlocked", end.m_rankUpMenu.m_unlockLabel.text);
            Assert.NotEmpty(PlayGamesPlatform.Instance.Achievements);
            // The exp bar must settle exactly on the player's percentage once the rank-up panel
            // has closed.
            Assert.True(Until(() => !end.m_rankUpMenu.gameObject.activeSelf && end.m_expBar.fillAmount == Data.GetCurrentExpPercent(), 8f));
            game.Tap("RestartButton");
            Assert.Equal(MENU_STATE.GAMEPLAY, Menus.MenuState);
        }
    }

    [Fact]
    public void MusicFadesInAndOutShotsSound() {
        using (GameHost game = new GameHost()) {
            AudioSource sfx = MonoSingleton<AudioManager>.Instance.m_sfxSource;
            game.Wait(1f);
            game.Tap("PlayButton");
            Assert.Equal("GAMEPLAY", Music.clip.name);
            // Right after Play the gameplay music has started quietly, and 0.6 seconds later it
            // must be at full volume.
            Assert.True(Music.isPlaying && Music.volume < 0.5f);
            game.Wait(0.6f);
            Assert.Equal(1f, Music.volume);
            Assert.False(sfx.isPlaying);
            game.TouchShip();
            Assert.True(Until(() => sfx.isPlaying, 1f)); // the gun's shots
            Assert.True(Until(() => GameHost.Touchable("CancelButton"), 15f));
            game.Wait(0.6f);
            Assert.Equal(0.3f, Music.volume, 3); // turned down under the revive menu
            game.Tap("CancelButton");
            game.Wait(0.6f);
            Assert.False(Music.isPlaying);
        }
    }

    [Fact]
    public void LeavingSchedulesReminderReturningCancelsIt() {
        using (GameHost game = new GameHost()) {
            // OnApplicationPause(true) goes to every active behaviour that is not destroyed, with
            // no frame run in between.
            EngineHost.SendApplicationPause(true);
            // The reminder must be set for three days later and carry the menu manager's message.
            LocalNotification.Notification n = LocalNotification.Scheduled[1];
            Assert.Equal(TimeSpan.FromDays(3), n.Delay);
            Assert.Equal(Menus.m_localNotifMsg, n.Message);
            EngineHost.SendApplicationPause(false);
            EngineHost.Frame();
            Assert.Empty(LocalNotification.Scheduled);
        }
    }
}
