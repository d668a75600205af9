// One test per job of the online services, the store and the saved data, each driven through the game's start as the
// host example drives it.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using GoogleMobileAds.Api;
using GooglePlayGames;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;
using Object = UnityEngine.Object;

public class OnlineJobTests {
    static PlayerData Data { get { return MonoSingleton<PlayerData>.Instance; } }
    static MENU_STATE Menu { get { return MonoSingleton<MenuManager>.Instance.MenuState; } }

    static string Text(string name) { return Object.FindObjectsOfType<UnityEngine.UI.Text>().First(t => t.name == name).text; }
    static void Type(string text) { Object.FindObjectOfType<UnityEngine.UI.InputField>().text = text; }
    static void Back() { EngineHost.PressKey(KeyCode.Escape); EngineHost.Frame(); }
    static LeaderboardContentUI[] Rows() { return Object.FindObjectsOfType<LeaderboardContentUI>(); }
    static string Prefs(GameHost g) { return Path.Combine(g.DataPath, "prefs.json"); }

    // Every exp point gained so far (the ranks passed and the exp into the current one).
    static int TotalExp() { return Enumerable.Range(1, Data.GetRank() - 1).Sum(Data.GetExpRequired) + Data.GetExp(); }

    // A round played as a player would: Play, touch the ship, follow the outermost meteor with the finger until
    // `aim` meteors are shot, then hold still until one passes the wall (1 HP): returns at the revive menu.
    static int Play(GameHost g, int aim) {
        g.Tap("PlayButton");
        g.TouchShip();
        for (int n = 0; !GameHost.Touchable("CancelButton") && n < 3000; n++) {
            Enemy e = Object.FindObjectsOfType<Enemy>().OrderByDescending(m => m.transform.position.magnitude).FirstOrDefault();
            if (e != null && Singleton<GameSession>.Instance.GetScore() < aim) g.Touch(e.transform.position.normalized * 275f);
            else EngineHost.Frame();
        }
        EngineHost.Release();
        g.Wait(0.5f);
        return Singleton<GameSession>.Instance.GetScore();
    }

    // A round declined at the revive menu, ending at the end menu with its bar filled.
    static int Round(GameHost g, int aim) {
        int score = Play(g, aim);
        g.Tap("CancelButton");
        g.Wait(2f);
        return score;
    }

    // Settings, change name, confirm: the info label's answer.
    static string Rename(GameHost g, string name) {
        g.Tap("SettingsButton");
        g.Tap("ChangeNameButton");
        Type(name);
        g.Tap("ConfirmNameButton");
        g.Wait(0.5f);
        string info = g.Label("InfoLabel");
        g.Tap("BackButton");
        g.Tap("BackButton");
        g.Wait(0.5f);
        return info;
    }

    [Fact]
    public void RemoveAds_StorePrice_DeclinedThenPaid_X2ExpNoAds() {
        using (GameHost g = new GameHost(beforeBoot: () => StandardPurchasingModule.Instance().Price = "$2.49")) {
            g.Wait(1f);
            Round(g, 1);
            g.Tap("RemoveAdsButton");
            Assert.Equal("Only $2.49", Text("PriceLabel"));
            g.Tap("YesButton");
            Assert.Equal("Purchase Failed", g.Label("DescLabel"));
            Assert.False(Data.GetIsRemoveAds());
            g.Tap("NoButton");
            g.Wait(0.5f);

            StandardPurchasingModule.AllowNextPurchase();
            g.Tap("RemoveAdsButton");
            g.Tap("YesButton");
            Assert.Equal("Purchase Success", g.Label("DescLabel"));
            Assert.True(Data.GetIsRemoveAds());
            Assert.False(GameHost.Touchable("RemoveAdsButton"));
            g.Tap("NoButton");
            g.Wait(0.5f); // the popup takes the touches until it has gone
            g.Tap("QuitButton");
            g.Wait(1f);

            // the next round: no interstitial at its end nor on quitting it (one would show on this quit), x2 exp
            int ads = InterstitialAd.ShownCount, exp = TotalExp();
            int score = Round(g, 2);
            g.Tap("QuitButton");
            Assert.True(score > 0);
            Assert.Equal(exp + 2 * score, TotalExp());
            Assert.Equal(ads, InterstitialAd.ShownCount);
        }
    }

    [Fact]
    public void Leaderboards_PlayerRowMarked_FriendsWithFacebookNames() {
        using (GameHost bob = new GameHost(deviceId: "bob")) {
            bob.Facebook("20", "Bob Builder", "10", "Ann Smith");
            bob.Wait(1f);
            Assert.Equal("Success", Rename(bob, "Bobby"));
            Round(bob, 3);
            bob.Tap("FriendsTab");
            Assert.True(bob.Tap("FBConnectButton"));
            bob.Wait(1f);
            Assert.False(GameHost.Touchable("FBConnectButton"));

            using (GameHost ann = bob.Phone("ann")) {
                ann.Facebook("10", "Ann Smith", "20", "Bob Builder");
                ann.Wait(1f);
                int score = Round(ann, 1);
                // global board: both players, the player's own row marked
                LeaderboardContentUI me = Rows().Single(r => r.m_baseSprite.CurrentSpriteName == "leaderboardbar03");
                Assert.Equal(score.ToString(), me.m_score.text);
                Assert.Contains(Rows(), r => r.m_name.text == "Bobby");
                Assert.Equal(2, Rows().Length);

                ann.Tap("FriendsTab");
                Assert.DoesNotContain(Rows(), r => r.m_name.text.StartsWith("Bobby"));
                Assert.True(ann.Tap("FBConnectButton"));
                ann.Wait(1f);
                Assert.False(GameHost.Touchable("FBConnectButton"));
                Assert.Contains(Rows(), r => r.m_name.text == "Bobby - Bob Builder");
                Assert.False(MonoSingleton<MenuManager>.Instance.IsPopupActive);
            }
        }
    }

    [Fact]
    public void TopScore_SentToPlayFabAndPlayGames_HigherOnlineBestRestored() {
        string path;
        int score;
        using (GameHost g = new GameHost()) {
            path = g.DataPath;
            g.Wait(1f);
            score = Round(g, 2);
            Assert.True(score > 0);
            Assert.False(Data.IsSubmittingScore());
            Assert.Equal(score, PlayGamesPlatform.Instance.Scores["YOUR_LEADERBOARD_ID"]);
            Assert.Equal(score.ToString(), Rows().Single(r => r.m_baseSprite.CurrentSpriteName == "leaderboardbar03").m_score.text);
        }
        // the app reinstalled on the same phone: the local best is gone, the online one comes back at login
        File.Delete(Path.Combine(path, "prefs.json"));
        using (GameHost g = new GameHost(path)) {
            g.Wait(1f);
            Assert.Equal(score, Data.GetTopScore());
        }
    }

    [Fact]
    public void Settings_Pages_Links_Collection_Powers_ChangeName() {
        using (GameHost g = new GameHost()) {
            Data.GainExp(15); // rank 3: the first medal and the machine gun
            g.Wait(1f);
            g.Tap("SettingsButton");
            Assert.Equal("SETTINGS", g.Label("SettingTitle"));
            Assert.False(GameHost.Touchable("RestoreButton"));

            g.Tap("FollowUsButton");
            Assert.Equal("FOLLOW US", g.Label("SettingTitle"));
            g.Tap("FacebookButton");
            g.Tap("TwitterButton");
            g.Tap("InstagramButton");
            string log = g.Log.ToString();
            Assert.Contains("OpenURL https://www.facebook.com/", log);
            Assert.Contains("OpenURL https://twitter.com/", log);
            Assert.Contains("OpenURL https://www.instagram.com/", log);
            g.Tap("BackButton");
            Assert.Equal("SETTINGS", g.Label("SettingTitle"));

            g.Tap("CollectionButton");
            Assert.Equal(new[] { "rank_01", "rank_00" }, Object.FindObjectsOfType<RankBadge>().Where(b => b.name == "RankBadge(Clone)").Take(2).Select(b => b.Sprite.CurrentSpriteName));
            g.Tap("BackButton");

            g.Tap("PowerUpsButton");
            Assert.Single(Object.FindObjectsOfType<PowerIcon>(), p => p.GetComponent<tk2dUIItem>().IsTouchable);
            Assert.True(g.Tap("PowerIcon(Clone)"));
            Assert.Equal("MACHINE GUN", g.Label("PowerTitleLabel"));
            Assert.EndsWith(" seconds", g.Label("PowerDurationLabel"));
            g.Tap("CloseButton");
            g.Wait(0.5f);
            g.Tap("BackButton");

            g.Tap("ChangeNameButton");
            Assert.Equal("Player", Text("CurrentName"));
            Type("no way!");
            g.Tap("ConfirmNameButton");
            Assert.Equal("Alphanumeric characters only", g.Label("InfoLabel"));
            Type("Ann2");
            g.Tap("ConfirmNameButton");
            g.Wait(0.2f);
            Assert.Equal("Success", g.Label("InfoLabel"));
            Assert.Equal("Ann2", Text("CurrentName"));
            Assert.Equal("Ann2", Data.GetPlayerName());
            g.Tap("BackButton");
            g.Tap("BackButton");
            g.Wait(0.5f);
            Assert.Equal(MENU_STATE.MAIN_MENU, Menu);

            // the name is the title's now: another player is refused it, with the service's error shown
            using (GameHost other = g.Phone("other")) {
                other.Wait(1f);
                Assert.Equal("Name not available", Rename(other, "ann2"));
            }
        }
        using (GameHost offline = new GameHost(deviceId: "")) { // no device id: the PlayFab login fails
            offline.Wait(1f);
            Assert.Equal("Player is not logged in.", Rename(offline, "Ann2"));
        }
    }

    [Fact]
    public void PlayGamesScreens_ShownWhenSignedIn_RefusedWhenNot() {
        foreach (string device in new[] { "test-device", "" }) {
            using (GameHost g = new GameHost(deviceId: device)) {
                g.Wait(1f);
                g.Tap("AchievementsButton");
                g.Tap("LeaderboardButton");
                string log = g.Log.ToString();
                Assert.Equal(device != "", log.Contains("[Play Games] achievements screen shown"));
                Assert.Equal(device != "", log.Contains("[Play Games] leaderboards screen shown"));
                Assert.Equal(device == "", log.Contains("User isn't authenticated!"));
            }
        }
    }

    [Fact]
    public void BackButton_OnEachScreen() {
        using (GameHost g = new GameHost()) {
            g.Wait(1f);
            Back();
            Assert.Equal("Are you sure you want to quit?", g.Label("DescLabel"));
            Back(); // popup: cancel
            g.Wait(0.5f);
            Assert.False(MonoSingleton<MenuManager>.Instance.IsPopupActive);

            g.Tap("SettingsButton");
            g.Tap("CreditsButton");
            Back();
            Assert.Equal("SETTINGS", g.Label("SettingTitle"));
            Back();
            Assert.Equal(MENU_STATE.MAIN_MENU, Menu);
            g.Wait(0.5f);

            g.Tap("PlayButton");
            g.TouchShip();
            Back(); // in game: ignored
            Assert.Equal(MENU_STATE.GAMEPLAY, Menu);
            EngineHost.Release();
            g.Wait(1.5f);
            Assert.Equal(MENU_STATE.PAUSE_MENU, Menu);
            Back();
            Assert.Equal(MENU_STATE.MAIN_MENU, Menu);
            g.Wait(0.5f);

            Data.GainExp(4); // one short of rank 2: the next scored round ranks up
            Play(g, 1);
            Back(); // revive: end menu
            Assert.Equal(MENU_STATE.END_MENU, Menu);
            g.Wait(0.8f); // the bar fills: rank 2
            RankUpMenu up = Object.FindObjectOfType<RankUpMenu>();
            Back(); // rank-up: ignored
            Assert.Equal(MENU_STATE.END_MENU, Menu);
            Assert.True(up.gameObject.activeSelf);
            g.Wait(4f);
            Back(); // end: main menu
            Assert.Equal(MENU_STATE.MAIN_MENU, Menu);
            g.Wait(0.5f);

            Back();
            Assert.False(EngineHost.QuitRequested);
            g.Tap("YesButton");
            Assert.True(EngineHost.QuitRequested);
        }
    }

    [Fact]
    public void AlteredSave_FlagsCheater_BestZero_NoScoreSent() {
        string path;
        using (GameHost g = new GameHost()) {
            path = g.DataPath;
            g.Wait(1f);
            Assert.True(Round(g, 2) > 0);
        }
        // find the best score's entry: the one the game writes when it takes the online best at login on a fresh install
        File.Delete(Path.Combine(path, "prefs.json"));
        Dictionary<string, string> before, after;
        using (GameHost g = new GameHost(path)) {
            before = File.Exists(Prefs(g)) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(Prefs(g))) : new Dictionary<string, string>();
            g.Wait(1f);
            after = JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(Prefs(g)));
        }
        string key = after.Keys.Single(k => !before.ContainsKey(k) || before[k] != after[k]);
        char[] value = after[key].ToCharArray();
        value[value.Length / 2] = value[value.Length / 2] == 'A' ? 'B' : 'A';
        after[key] = new string(value);
        File.WriteAllText(Path.Combine(path, "prefs.json"), JsonSerializer.Serialize(after));

        // started again on a new PlayFab account: on the old one the login brings the online best back at once, as
        // PlayerData.OnPlayerScoreFetchedCallback does not check the cheater flag
        using (GameHost g = new GameHost(path, "new-account")) {
            g.Wait(1f);
            Assert.True(Data.GetIsCheater());
            Assert.Equal(0, Data.GetTopScore());
            Round(g, 3);
            Assert.False(PlayGamesPlatform.Instance.Scores.ContainsKey("YOUR_LEADERBOARD_ID"));
            Assert.DoesNotContain("PlayFab top score sent", g.Log.ToString());
        }
    }

    [Fact]
    public void SavedProgress_KeptAfterRestart() {
        string path;
        int best;
        using (GameHost g = new GameHost()) {
            path = g.DataPath;
            Data.GainExp(4); // one short of rank 2: the round's rank-up unlocks the machine gun (the new-power flag)
            g.Wait(1f);
            Assert.Equal("Success", Rename(g, "Zed"));
            best = Round(g, 2);
            Data.SetIsRemoveAds(true);
            Data.SetRatedUs(REMINDER_STATE.REMINDED);
            Data.SetIAPReminder(REMINDER_STATE.DONE);
        }
        using (GameHost g = new GameHost(path)) {
            g.Wait(1f);
            Assert.Equal("LEVEL 2", g.Label("RankLabel"));
            Assert.Equal(best, Data.GetTopScore());
            Assert.Equal(4 + best, TotalExp());
            Assert.Equal("Zed", Data.GetPlayerName());
            Assert.True(Data.GetIsRemoveAds());
            Assert.Equal(REMINDER_STATE.REMINDED, Data.GetRatedUs());
            Assert.Equal(REMINDER_STATE.DONE, Data.GetIAPReminder());
            Assert.Equal(POWER_UP_TYPE.MACHINE_GUN, Data.GetNewPowerUnlocked(false));
        }
    }
}
