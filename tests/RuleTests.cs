// Tests of the rules, branches and error paths the jobs rest on; each builds a fresh scene through the game's start.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GoogleMobileAds.Api;
using GooglePlayGames;
using PlayFab.ClientModels;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;
using P = POWER_UP_TYPE;

/// <summary>
/// Each test builds its own GameHost in a using block and reaches the game's parts through the
/// singleton shorthands below. The assertions read the game's own tables (exp costs, unlock ranks,
/// tier step, spawn turns), so they follow the data rather than fixed figures.
/// </summary>
public class RuleTests {
    /// <summary>
    /// These getters call Instance on every use and cache nothing, so a test that disposes one host
    /// and builds another reads whatever the current scene holds.
    /// </summary>
    static PlayerData Data { get { return MonoSingleton<PlayerData>.Instance; } }
    static PowerUpManager Powers { get { return MonoSingleton<PowerUpManager>.Instance; } }
    static MenuManager Menus { get { return MonoSingleton<MenuManager>.Instance; } }
    static PlayFabManager Online { get { return MonoSingleton<PlayFabManager>.Instance; } }
    /// <summary>
    /// Takes the player's PlayFab id from the AROUND board as the one entry IsPlayerStat accepts.
    /// Single throws on zero or several matches, so that board must already be fetched with the
    /// player on it.
    /// </summary>
    static string MyId() { return Online.GetLeaderboardList(LEADERBOARD_TYPE.AROUND).Single(Online.IsPlayerStat).PlayFabId; }

    // The friends tab's Facebook connect, with a second for the answers.
    static void ConnectFacebook(GameHost game) {
        // This tap's result is not checked; only the connect button's tap must land.
        game.Tap("FriendsTab");
        Assert.True(game.Tap("FBConnectButton"));
        // The wait gives the login and link answers time to come back before the caller asserts.
        game.Wait(1f);
    }

    // The spawner with one kind of meteor; levels held (test mode) so it keeps this data.
    static EnemySpawner Spawner(int perSpawn, int speed, int shieldChance = 0, int maxShields = 0, ENEMY_TYPE type = ENEMY_TYPE.NORMAL) {
        // In test mode the level never advances (CheckNextLevel_OneLevelPerCall shows this), so
        // the data set below is not swapped for the next level's.
        Object.FindObjectOfType<LevelManager>()._SetTestMode(true);
        EnemySpawner spawner = Object.FindObjectOfType<EnemySpawner>();
        // Both ranges have equal ends, so every value is fixed: each Spawn yields exactly perSpawn
        // meteors of one type. For example, Spawner(3, 0, 100, 2) gives three still meteors per
        // call, each asking for a shield, with at most two shielded.
        spawner.SetSpawnerAttribute(new LevelData { m_spawnDelayRange = new RangeValueFloat(1f, 1f), m_enemyDataList = new List<EnemyData> { new EnemyData {
            m_enemyType = type, m_multiSpawnRange = new RangeValueInt(perSpawn, perSpawn), m_speed = speed,
            m_shieldChance = shieldChance, m_maxShieldCount = maxShields } } }, 275f);
        return spawner;
    }

    // Exp to go from rank 1 to this rank.
    static int ExpTo(int rank) { return Enumerable.Range(1, rank - 1).Sum(Data.GetExpRequired); }

    // ---- PlayerData: exp, ranks, medals, ad cadence

    [Fact]
    public void GainExp_RollsOverSeveralRanks_DoubledOnceAdsAreRemoved() {
        using (new GameHost()) {
            // The costs of leaving ranks 1, 2 and 3 are read from the game, so the sums below hold
            // for any table.
            int r1 = Data.GetExpRequired(1), r2 = Data.GetExpRequired(2), r3 = Data.GetExpRequired(3);
            // GainExp returns how many ranks were gained. With costs 100 and 200, gaining 303 pays
            // for ranks 1 and 2 and leaves 3 exp into rank 3.
            Assert.Equal(2, Data.GainExp(r1 + r2 + 3));
            Assert.Equal(3, Data.GetRank());
            Assert.Equal(3, Data.GetExp());
            // Adding r3 - 4 brings exp to r3 - 1, one short of the next rank. So no rank is
            // gained, and the bar reads (r3 - 1) / r3, checked to four places.
            Assert.Equal(0, Data.GainExp(r3 - 4));
            Assert.Equal((r3 - 1f) / r3, Data.GetCurrentExpPercent(), 4);
            // With ads removed a gain of 1 counts as 2. That takes exp from r3 - 1 to r3 + 1: one
            // rank-up to rank 4 with 1 left over.
            Data.SetIsRemoveAds(true);
            Assert.Equal(1, Data.GainExp(1)); // counted twice
            Assert.Equal(1, Data.GetExp());
        }
    }

    [Fact]
    public void ExpRequired_PastTheTable_KeepsTheLastCost_AndMedalsAtTheirExactRank() {
        using (new GameHost()) {
            // The cost table starts at rank 1 (GetExpRequired(1) is table[0]). The medal list
            // holds the ranks at which medals are given.
            int[] table = Data.m_expReqList, medals = Data.m_badgeReqList;
            int n = table.Length, last = table[n - 1];
            Assert.Equal(table[0], Data.GetExpRequired(1));
            Assert.Equal(last, Data.GetExpRequired(n));
            // Ranks past the table reuse its last cost, tried just past the end and far past it at
            // 500.
            Assert.Equal(last, Data.GetExpRequired(n + 1));
            Assert.Equal(last, Data.GetExpRequired(500));
            // table.Sum() pays ranks 1 to n, and one more `last` pays rank n+1. For a table {10,
            // 20, 30}, 90 exp gives 4 rank-ups and lands on rank 5 with nothing left.
            Assert.Equal(n + 1, Data.GainExp(table.Sum() + last)); // rank n+1 costs the last again
            Assert.Equal(n + 2, Data.GetRank());
            // One short of the next rank, so the bar's denominator is the repeated last cost.
            Data.GainExp(last - 1);
            Assert.Equal((last - 1f) / last, Data.GetCurrentExpPercent(), 4);
            // GetUnlockBadge gives the medal's index only for a rank that is exactly in the list,
            // otherwise -1. The probe is the first rank from 1 to 100 missing from the list, and
            // First throws if none is missing.
            Assert.Equal(0, Data.GetUnlockBadge(medals[0]));
            Assert.Equal(medals.Length - 1, Data.GetUnlockBadge(medals[medals.Length - 1]));
            Assert.Equal(-1, Data.GetUnlockBadge(Enumerable.Range(1, 100).First(r => !medals.Contains(r))));
        }
    }

    [Fact]
    public void Interstitials_FirstEndOfLaunch_ThenEveryFourth_HeldOffAfterRankUp() {
        using (GameHost game = new GameHost()) {
            game.Wait(0.5f);
            // ends 1 and 5 rank up: the first end of a launch shows one anyway, the fifth is held off to the sixth
            string shown = "";
            // Each character is one round end. 'R' ends with exactly the exp still needed for the
            // next rank (current cost minus exp held); '0' ends with none.
            foreach (char end in "R000R00000") {
                int before = InterstitialAd.ShownCount;
                game.EndRound(end == 'R' ? Data.GetExpRequired(Data.GetRank()) - Data.GetExp() : 0);
                // The int difference, 0 or 1, is appended as text, building a ten-character record
                // of which ends showed an interstitial.
                shown += InterstitialAd.ShownCount - before;
            }
            // Ads show on ends 1, 6 and 10. End 5 would be the fourth after end 1 but is a
            // rank-up, so the ad waits to end 6; end 10 is the fourth after that.
            Assert.Equal("1000010001", shown);
            // The two 'R' ends take the player from rank 1 to rank 3.
            Assert.Equal(3, Data.GetRank());
        }
    }

    // ---- Levels

    [Fact]
    public void CheckNextLevel_OneLevelPerCall_NoneAtTheLast_NoneInTestMode() {
        using (new GameHost()) {
            LevelManager levels = Object.FindObjectOfType<LevelManager>();
            int count = levels.m_levelList.Count;
            // Level 2's target sits in m_levelList[1]; a score one below it keeps level 1.
            Assert.False(levels.CheckNextLevel(levels.m_levelList[1].m_targetScore - 1));
            Assert.Equal(1, levels.GetCurrentLevel());
            for (int level = 2; level <= count; level++) {
                // Even int.MaxValue moves only one level per call, so count - 1 calls reach the
                // last level.
                Assert.True(levels.CheckNextLevel(int.MaxValue));
                Assert.Equal(level, levels.GetCurrentLevel());
            }
            Assert.True(levels.GetIsMaxLevel());
            Assert.False(levels.CheckNextLevel(int.MaxValue));
            Assert.Equal(count, levels.GetCurrentLevel());
            // After Reset the game is back at level 1. With test mode on, even int.MaxValue then
            // moves nothing.
            levels.Reset();
            levels._SetTestMode(true);
            Assert.False(levels.CheckNextLevel(int.MaxValue));
            Assert.Equal(1, levels.GetCurrentLevel());
        }
    }

    // ---- Power-ups

    [Fact]
    public void PowerUnlocks_AtTheirRank_HigherTiersEveryIncrement() {
        using (new GameHost()) {
            // m_powerUnlocks is indexed by POWER_UP_TYPE value and holds each power's unlock rank.
            // Tier t comes (t - 1) * m_tierIncrement ranks later.
            int[] unlocks = Powers.m_powerUnlocks;
            int step = Powers.m_tierIncrement, first = unlocks.Min(), tier;
            // The earliest power is found by its array index; IndexOf takes the first if two share
            // the lowest rank.
            P firstPower = (P)Array.IndexOf(unlocks, first);
            for (int t = 1; t <= 3; t++) {
                // GetUnlockPowerUpType names what unlocks at exactly this rank. With first 5 and
                // step 10, tiers 1, 2 and 3 come at ranks 5, 15 and 25.
                Assert.Equal(firstPower, Powers.GetUnlockPowerUpType(first + (t - 1) * step, out tier));
                Assert.Equal(t, tier);
            }
            // Three steps past the last unlock would be a fourth tier, and TOTAL means none.
            Assert.Equal(P.TOTAL, Powers.GetUnlockPowerUpType(unlocks.Max() + 3 * step, out tier)); // no fourth tier
            Assert.Equal(P.TOTAL, Powers.GetUnlockPowerUpType(first - 1, out tier));
            Assert.Equal(0, tier);
            // A fresh host is at rank 1, where every power's tier is 0.
            Assert.All(Enumerable.Range(0, unlocks.Length), i => Assert.Equal(0, Powers.GetPowerUpTier((P)i)));
            int rank = first + step;
            Data.GainExp(ExpTo(rank));
            // GetPowerOrders(true) is called after the rank changes and before tiers are read.
            Powers.GetPowerOrders(true);
            for (int i = 0; i < unlocks.Length; i++)
                Assert.Equal(Enumerable.Range(0, 3).Count(j => unlocks[i] + j * step <= rank), Powers.GetPowerUpTier((P)i));
            Assert.Equal(2, Powers.GetPowerUpTier(firstPower));
            Assert.Equal("MACHINE GUN II", Powers.GetPowerUpName(P.MACHINE_GUN, 2));
        }
    }

    [Fact]
    public void PowerOrders_FollowTheUnlockRanks() {
        using (new GameHost()) {
            int[] unlocks = Powers.m_powerUnlocks;
            // The expected list sorts power indices by unlock rank. OrderBy is stable, so powers
            // with equal ranks are expected in enum order.
            Assert.Equal(Enumerable.Range(0, unlocks.Length).OrderBy(i => unlocks[i]).Select(i => (P)i), Powers.GetPowerOrders(false));
        }
    }

    [Theory]
    [InlineData(3, 3, 3)]  // three unlocked: the queue fills with all three and starts over
    [InlineData(10, 4, 1)] // all ten: the queue keeps the last three, so any four in a row differ
    public void GeneratePowerUp_PicksUnlockedPowers_WithoutRecentRepeats(int unlocked, int run, int step) {
        using (new GameHost()) {
            int[] unlocks = Powers.m_powerUnlocks;
            // The rank at which the unlocked-th power, in unlock order, opens.
            int rank = unlocks.OrderBy(u => u).ElementAt(unlocked - 1);
            Data.GainExp(ExpTo(rank));
            Powers.Reset();
            // Sixty draws, so every unlocked power and the repeat pattern have room to show.
            List<P> picks = Enumerable.Range(0, 60).Select(i => Powers.GeneratePowerUp().PowerUpType).ToList();
            Assert.Equal(Enumerable.Range(0, unlocks.Length).Where(i => unlocks[i] <= rank).Select(i => (P)i), picks.Distinct().OrderBy(p => p));
            // With run 3 and step 3, each block of three (picks 0–2, 3–5, …) holds all three
            // powers. With run 4 and step 1, every sliding window of four is distinct.
            for (int i = 0; i + run <= picks.Count; i += step)
                Assert.Equal(run, picks.Skip(i).Take(run).Distinct().Count());
            // Indices run to 59 are each compared with the pick run places earlier.
            Assert.Contains(Enumerable.Range(run, picks.Count - run), i => picks[i] == picks[i - run]); // and no longer held
        }
    }

    [Fact]
    public void GeneratePowerUp_NoneBeforeTheFirstUnlock_NewlyUnlockedFirst() {
        using (new GameHost()) {
            Powers.Reset();
            // At rank 1 nothing is unlocked, so no power-up is made.
            Assert.Null(Powers.GeneratePowerUp());
            // One tier step past the last unlock puts every power at tier 2 or more, and the
            // last-unlocked power at exactly tier 2.
            Data.GainExp(ExpTo(Powers.m_powerUnlocks.Max() + Powers.m_tierIncrement));
            Powers.Reset();
            P last = (P)Array.IndexOf(Powers.m_powerUnlocks, Powers.m_powerUnlocks.Max()); // at its tier II now
            Data.SetNewUnlockedPower(last);
            PowerUp power = Powers.GeneratePowerUp();
            Assert.Equal(last, power.PowerUpType);
            Assert.Equal(2, power.Tier);
            // Durations are indexed by tier - 1, so tier 2 reads m_powerDurations[1].
            Assert.Equal(Powers.m_powerDurations[1], power.PowerDuration);
            // After the newly unlocked power is generated, its mark reads TOTAL.
            Assert.Equal(P.TOTAL, Data.GetNewPowerUnlocked(false));
        }
    }

    [Fact]
    public void PowerUp_SpawnsOnItsTurn_NoCountWhileOut_ThenWithinTheTurnRange() {
        using (new GameHost()) {
            int first = Powers.m_powerUnlocks.Min();
            Data.GainExp(ExpTo(first));
            // The round restarts after the rank change, with the first power available.
            MonoSingleton<GameManager>.Instance.ResetGame();
            int spawned = 0;
            Powers.PowerUpSpawnedCallback += p => spawned++;
            GameSession session = Singleton<GameSession>.Instance;
            // Each score point stands for a turn. m_firstSpawnTurn - 1 points spawn nothing, and
            // the next one spawns.
            for (int turn = 1; turn < Powers.m_firstSpawnTurn; turn++) session.IncreaseScore(1);
            Assert.Equal(0, spawned);
            session.IncreaseScore(1);
            Assert.Equal(1, spawned);
            PowerUp power = Powers.m_powerUp;
            Assert.True(power.gameObject.activeSelf);
            Assert.Equal((P)Array.IndexOf(Powers.m_powerUnlocks, first), power.PowerUpType);
            // While the power-up is out, three times the maximum gap passes without a second
            // spawn.
            for (int i = 0; i < 3 * Powers.m_maxSpawnTurn; i++) session.IncreaseScore(1);
            Assert.Equal(1, spawned);
            Powers.ClearPowerUp();
            int turns = 0;
            // The loop is capped at 100 turns, so a spawn that never comes fails at InRange rather
            // than hanging.
            while (spawned == 1 && turns < 100) { session.IncreaseScore(1); turns++; }
            Assert.InRange(turns, Powers.m_minSpawnTurn, Powers.m_maxSpawnTurn);
        }
    }

    [Fact]
    public void MirrorImage_LeavesTheBasicWeaponAsTheStartMadeIt() {
        using (new GameHost()) {
            Player player = Object.FindObjectOfType<Player>();
            // The speed and delay are captured as a value tuple before switching weapons, and
            // compared as a tuple after switching back.
            WeaponBasic basic = player.m_basicWeapon;
            (float, float) before = (basic.m_speed, basic.m_spawnDelay);
            player.SetWeapon(WEAPON_TYPE.MIRROR_IMAGE);
            player.SetWeapon(WEAPON_TYPE.BASIC_WEAPON);
            Assert.Equal(before, (basic.m_speed, basic.m_spawnDelay));
        }
    }

    // ---- Meteors

    [Fact]
    public void Spawner_CapsShieldedMeteors_FreesASlotWhenOneGoes() {
        using (new GameHost()) {
            // Speed 0 keeps the meteors where they spawn. Shield chance 100 with a cap of 2 leaves
            // the cap as the only limit.
            EnemySpawner spawner = Spawner(3, 0, 100, 2);
            spawner.Spawn();
            spawner.Spawn();
            Assert.Equal(6, spawner.EnemyList.Count);
            // Six meteors are out but only two carry shields.
            Assert.Equal(2, spawner.EnemyList.Count(e => e.HasShield()));
            Enemy dropped = spawner.EnemyList.First(e => e.HasShield());
            dropped.transform.localPosition = new Vector3(0f, 200f, 0f); // past its shield distance: the shield drops
            // One frame lets the moved meteor react to its new distance.
            EngineHost.Frame();
            Shield shield = dropped.GetComponentInChildren<Shield>(true);
            // Both the collider and the renderer must be off.
            Assert.False(shield.GetComponent<Collider2D>().enabled || shield.GetComponent<Renderer>().enabled); // no longer turns shots back or shows
            spawner.Spawn(); // its slot is still held
            Assert.Equal(2, spawner.EnemyList.Count(e => e.HasShield()));
            // The three meteors from the third spawn sit at indices 6–8, and none of them is
            // shielded.
            Assert.DoesNotContain(spawner.EnemyList.Skip(6), e => e.HasShield());
            dropped.Deactivate();
            // Once the meteor is deactivated, its slot is free, and the next group of three takes
            // it.
            spawner.Spawn();
            Assert.Equal(2, spawner.EnemyList.Count(e => e.HasShield()));
            Assert.Contains(spawner.EnemyList.Skip(8), e => e.HasShield());
            // After Reset, one group of three is again capped at two shields.
            spawner.Reset();
            spawner.Spawn();
            Assert.Equal(2, spawner.EnemyList.Count(e => e.HasShield()));
        }
    }

    [Fact]
    public void Spawner_SpreadsAGroup_TenToThirtyDegreesPerMeteorApart() {
        using (new GameHost()) {
            EnemySpawner spawner = Spawner(3, 100);
            for (int n = 0; n < 10; n++) {
                spawner.Reset();
                spawner.Spawn();
                // Each heading comes from the velocity with Atan2 in degrees. Adding 360 and
                // taking % 360 brings it to 0–359.
                int[] deg = spawner.EnemyList.Select(e => (int)Math.Round(Math.Atan2(e.Velocity.y, e.Velocity.x) * 180 / Math.PI + 360) % 360).ToArray();
                for (int i = 0; i < 3; i++)
                    for (int j = i + 1; j < 3; j++) Assert.InRange(Math.Abs(deg[i] - deg[j]), 10, 90);
            }
        }
    }

    [Fact]
    public void SlowMotion_SlowsASpiralAsEveryMeteor() {
        using (new GameHost()) {
            EnemySpawner spawner = Spawner(1, 100, type: ENEMY_TYPE.SPIRAL);
            spawner.SetIsSlowMo(true);
            spawner.Spawn();
            EngineHost.Advance(2f);
            // at a fifth of its speed its centre drifts 40 (not 200) out, and it turns on a radius of 60
            Assert.InRange(spawner.EnemyList.Single().transform.localPosition.magnitude, 0f, 100f);
        }
    }

    // ---- GameUtils, UIUtils

    [Fact]
    public void PlaceObject_OnTheCircleClockwiseFromUp_FacingTheCentre() {
        using (new GameHost()) {
            Transform t = new GameObject("Probe").transform;
            // Angle 90 with radius 2 lands at (2, 0): angles run clockwise from up, and the z
            // rotation equals the angle.
            GameUtils.PlaceObject(t, 90f, 2f);
            Assert.True((t.localPosition - new Vector3(2f, 0f, 0f)).magnitude < 1e-4f);
            Assert.Equal(90f, t.localEulerAngles.z, 3);
            GameUtils.PlaceObject(t, 180f, 3f);
            Assert.True((t.localPosition - new Vector3(0f, -3f, 0f)).magnitude < 1e-4f);
            // IEEERemainder maps a z of 0 or 360 to 0, so either form passes.
            Assert.Equal(0f, Math.Abs(Math.IEEERemainder(t.localEulerAngles.z, 360)), 3);
            // CalculateHeading uses a different convention from PlaceObject: 90 points up, not
            // right.
            Assert.True((GameUtils.CalculateHeading(90f) - new Vector2(0f, 1f)).magnitude < 1e-4f);
            // A negative value gets 360 added; 300 stays as it is.
            Assert.Equal(160f, GameUtils.CalculateHalfCircleUnit(-200f));
            Assert.Equal(300f, GameUtils.CalculateHalfCircleUnit(300f));
            // The loop depends on enum order from LIGHTNING to LASER; each maps to the WEAPON_TYPE
            // with the same name.
            for (P p = P.LIGHTNING; p <= P.LASER; p++) Assert.Equal(Enum.Parse<WEAPON_TYPE>(p.ToString()), GameUtils.GetWeaponType(p));
            Assert.Equal(WEAPON_TYPE.BASIC_WEAPON, GameUtils.GetWeaponType(P.TIME_SLOW));
        }
    }

    [Fact]
    public void NearestAndFarthest_SkipDeadAndFiltered_TiesKeepTheFirst() {
        using (new GameHost()) {
            EnemySpawner spawner = Spawner(1, 0);
            for (int i = 0; i < 4; i++) spawner.Spawn();
            List<Enemy> list = spawner.EnemyList;
            float[] ys = { 50f, -50f, 150f, -150f };
            // The distances are 50, 50, 150 and 150, so both nearest and farthest are ties, and
            // the first in the list wins.
            for (int i = 0; i < 4; i++) list[i].transform.localPosition = new Vector3(0f, ys[i], 0f);
            Assert.Same(list[0], GameUtils.GetNearestEnemy(Vector3.zero, list, new List<Enemy>()));
            Assert.Same(list[2], GameUtils.GetFarthestEnemy(Vector3.zero, list, new List<Enemy>()));
            // The test treats one damage as leaving list[0] dead, and the dead are skipped.
            list[0].TakeDamage(1);
            List<Enemy> filter = new List<Enemy> { list[2] };
            // With list[0] dead and list[2] filtered, list[1] is nearest and list[3] farthest.
            Assert.Same(list[1], GameUtils.GetNearestEnemy(Vector3.zero, list, filter));
            Assert.Same(list[3], GameUtils.GetFarthestEnemy(Vector3.zero, list, filter));
            // When every meteor is filtered, there is no result.
            Assert.Null(GameUtils.GetNearestEnemy(Vector3.zero, list, list.ToList()));
        }
    }

    [Fact]
    public void UIUtils_AlphanumericNames_TierLabels() {
        Assert.True(UIUtils.IsAlphanumeric("Player01"));
        Assert.True(UIUtils.IsAlphanumeric(""));
        // A non-ASCII letter is refused, though char.IsLetterOrDigit would accept it.
        Assert.False(UIUtils.IsAlphanumeric("Zoë"));
        Assert.Equal("I", UIUtils.GetTierLabel(1));
        Assert.Equal("II", UIUtils.GetTierLabel(2));
        Assert.Equal("III", UIUtils.GetTierLabel(3));
    }

    // ---- Leaderboard rows

    [Fact]
    public void LeaderboardRow_RankText_DefaultName_BarByParityOrPlayer() {
        using (new GameHost()) {
            // The prefab's own component is filled in directly; no row is instantiated.
            LeaderboardContentUI row = Menus.m_endMenu.m_leaderboardUI.m_contentPrefab.GetComponent<LeaderboardContentUI>();
            Func<PlayerLeaderboardEntry, bool, bool, string> show = (e, isPlayer, isFriend) => {
                row.SetContentUI(e, isPlayer, isFriend);
                return row.m_rank.text + "|" + row.m_name.text + "|" + row.m_score.text + "|" + row.m_baseSprite.CurrentSpriteName;
            };
            // Position is zero-based: 0 shows as "No.01". An even position that is neither the
            // player nor a friend gets bar02.
            Assert.Equal("No.01|Ann|12|leaderboardbar02", show(new PlayerLeaderboardEntry { Position = 0, DisplayName = "Ann", StatValue = 12 }, false, false));
            // a friend with no Facebook pair keeps the name alone
            Assert.Equal("No.100|Bo|7|leaderboardbar01", show(new PlayerLeaderboardEntry { Position = 99, PlayFabId = "X", DisplayName = "Bo", StatValue = 7 }, false, true));
            // Position 100, the 101st place, drops the "No." prefix. A missing name shows as
            // "Player", and the player's own row gets bar03.
            Assert.Equal("101|Player|0|leaderboardbar03", show(new PlayerLeaderboardEntry { Position = 100 }, true, false));
            Assert.Equal("9999|Player|0|leaderboardbar02", show(new PlayerLeaderboardEntry { Position = 9998 }, false, false));
            // Position 9998 still shows 9999 in full; from 9999 on, the rank reads "9999+".
            Assert.Equal("9999+", show(new PlayerLeaderboardEntry { Position = 9999 }, false, false).Split('|')[0]);
        }
    }

    [Fact]
    public void FriendRows_AddTheFriendsFacebookName_CutToSixteen() {
        GameHost friend;
        using (friend = new GameHost(deviceId: "friend")) {
            friend.Wait(0.5f);
            // The friend's Facebook id is 200, and its friend list names id 100, the second
            // player.
            friend.Facebook("200", "Alexandria Montgomery", "100", "Me");
            Online.UpdateUserDisplayName("Alex");
            friend.EndRound(4);
            ConnectFacebook(friend);
            Assert.True(MonoSingleton<FBManager>.Instance.IsLoggedIn);
        }
        using (GameHost me = friend.Phone("me")) {
            me.Wait(0.5f);
            me.Facebook("100", "Me", "200", "Alexandria Montgomery");
            me.EndRound(3);
            ConnectFacebook(me);
            string[] rows = Object.FindObjectsOfType<LeaderboardContentUI>().OrderByDescending(r => r.transform.localPosition.y)
                .Select(r => r.m_rank.text + "|" + r.m_name.text + "|" + r.m_baseSprite.CurrentSpriteName).ToArray();
            // The friend's row joins its display name, a hyphen and its Facebook name cut to the
            // first sixteen characters. The second player's own row keeps the default name and
            // bar03.
            Assert.Equal(new[] { "No.01|Alex - Alexandria Montg|leaderboardbar02", "No.02|Player|leaderboardbar03" }, rows);
        }
    }

    [Fact]
    public void FriendsBoard_LongerThanThePool_ScrollsOnlyThePooledRows() {
        // A temp folder is seeded with a playfab.json of eleven friends, with top scores 1 to 11.
        string path = Directory.CreateTempSubdirectory("game-test").FullName;
        File.WriteAllText(Path.Combine(path, "playfab.json"), System.Text.Json.JsonSerializer.Serialize(Enumerable.Range(0, 11).Select(i => new {
            PlayFabId = "F" + i, FacebookId = "5" + i, DisplayName = "Friend" + i, Statistics = new Dictionary<string, int> { { PlayFabManager.TOP_SCORE_STAT, i + 1 } } })));
        using (GameHost me = new GameHost(path)) {
            me.Wait(0.5f);
            // After the player's id and name, the friend list is given as id, name pairs.
            me.Facebook("100", "Me", Enumerable.Range(0, 11).SelectMany(i => new[] { "5" + i, "Friend" + i }).ToArray());
            me.EndRound(3);
            ConnectFacebook(me); // the friends board is fetched with 100 entries: 12 for 10 pooled rows
            LeaderboardUI board = Menus.m_endMenu.m_leaderboardUI;
            // Eleven friends plus the player make 12 entries.
            Assert.Equal(12, Online.GetLeaderboardList(LEADERBOARD_TYPE.FRIENDS).Count);
            // The scroll length is the pooled row count times the row spacing, not 12 rows.
            Assert.Equal(Object.FindObjectsOfType<LeaderboardContentUI>().Length * Math.Abs(board.m_contentOffsetY), board.m_scrollArea.ContentLength);
        }
    }

    // ---- PlayFab answers and how the game handles them

    [Fact]
    public void FacebookLink_Cancelled_Claimed_AlreadyLinked_RejectedToken() {
        GameHost first;
        string firstId;
        using (first = new GameHost(deviceId: "a")) {
            first.Wait(0.5f);
            first.EndRound(0);
            ConnectFacebook(first); // no Facebook user on the phone: the login is cancelled, its popup goes
            Assert.False(Menus.IsPopupActive);
            // With a Facebook user now present, the second connect links that user to this
            // account.
            first.Facebook("300", "Sam");
            ConnectFacebook(first);
            firstId = MyId();
        }
        using (GameHost game = first.Phone("b")) {
            game.Wait(0.5f);
            // The second device starts on an account of its own.
            Assert.NotEqual(firstId, MyId());
            game.Facebook("300", "Sam");
            game.EndRound(0);
            ConnectFacebook(game); // LinkedAccountAlreadyClaimed: logs in to the account that holds it
            Assert.Equal(firstId, MyId());
            Assert.False(Menus.IsPopupActive);

            FBManager fb = MonoSingleton<FBManager>.Instance;
            // After logout, a different Facebook user tries to link to the account that already
            // holds the first.
            fb.LogoutFB();
            game.Facebook("400", "Kim");
            ConnectFacebook(game); // AccountAlreadyLinked: this account has Sam
            PopupMenu popup = Menus.GetPopupMenu();
            Assert.Equal(POPUP_MENU_TYPE.MESSAGE, popup.PopupMenuType);
            Assert.Equal("Account already linked", popup.m_descLabel.text);
            // Facebook stays logged in even though the link is refused.
            Assert.True(fb.IsLoggedIn);
            Assert.True(game.Tap("NoButton"));
            Assert.False(GameHost.Touchable("FBConnectButton")); // Facebook is logged in: no connect offered

            Online.LinkWithFacebook("EAA-never-issued"); // FacebookAPIError: Facebook dropped, friends cleared
            game.Wait(0.5f);
            Assert.False(fb.IsLoggedIn);
            Assert.Null(Online.GetLeaderboardList(LEADERBOARD_TYPE.FRIENDS));
        }
    }

    [Fact]
    public void ScoreSentLoggedOut_StaysPending_GoesAtTheNextLogin() {
        string path;
        using (GameHost game = new GameHost(deviceId: "")) { // no device id: the custom-id login is refused
            game.Wait(0.5f);
            Assert.False(Online.IsLoggedIn);
            game.EndRound(4); // NotAuthenticated
            // The refused score is left pending, and the top score is still kept locally.
            Assert.True(Data.IsSubmittingScore());
            Assert.Equal(4, Data.GetTopScore());
            // The data path is carried to the next host, so the pending flag is read back from it.
            path = game.DataPath;
        }
        using (GameHost game = new GameHost(path, "a")) {
            game.Wait(0.5f);
            // With a device id, the login succeeds, the pending score is sent, and the flag
            // clears.
            Assert.False(Data.IsSubmittingScore());
            Assert.Equal(4, Online.GetLeaderboardList(LEADERBOARD_TYPE.GLOBAL).Single(Online.IsPlayerStat).StatValue);
        }
    }

    // ---- Popups, achievements

    [Fact]
    public void Popup_EachTypeShowsItsPanelTextAndButtons() {
        using (new GameHost()) {
            // One popup is fetched once and reused for every type.
            PopupMenu pop = Menus.GetPopupMenu();
            // A message with no text shows "Error". The confirm button is hidden, and cancel is
            // centred at x 0 and reads OK.
            Menus.ShowPopupMenu(POPUP_MENU_TYPE.MESSAGE);
            Assert.Equal("Error", pop.m_descLabel.text);
            Assert.False(pop.m_confirmButton.gameObject.activeSelf);
            Assert.Equal(0f, pop.m_cancelButton.transform.localPosition.x);
            Assert.Equal("OK", pop.m_cancelLabel.text);
            Menus.ShowPopupMenu(POPUP_MENU_TYPE.QUIT_GAME); // buttons put back after a message
            Assert.Equal("Are you sure you want to quit?", pop.m_descLabel.text);
            Assert.True(pop.m_confirmButton.gameObject.activeSelf);
            // Cancel sits at x 150 beside the confirm button.
            Assert.Equal(150f, pop.m_cancelButton.transform.localPosition.x);
            Assert.Equal("Yes|No", pop.m_confirmLabel.text + "|" + pop.m_cancelLabel.text);
            // The extra canvas is off for quit, on for IAP_NO_ADS, and off again for RATE_US.
            Assert.False(pop.m_uiCanvas.gameObject.activeSelf);
            Menus.ShowPopupMenu(POPUP_MENU_TYPE.IAP_NO_ADS);
            Assert.True(pop.m_uiCanvas.gameObject.activeSelf);
            Menus.ShowPopupMenu(POPUP_MENU_TYPE.RATE_US, "Rate?");
            Assert.Equal("Rate?", pop.m_descLabel.text);
            Assert.False(pop.m_uiCanvas.gameObject.activeSelf);
            // PROCESSING uses the info panel and its small label; only one of the three panels is
            // active.
            Menus.ShowPopupMenu(POPUP_MENU_TYPE.PROCESSING);
            Assert.Equal("Processing...", pop.m_smallDescLabel.text);
            Assert.Equal("False|True|False", pop.m_standardPopup.activeSelf + "|" + pop.m_infoPopup.activeSelf + "|" + pop.m_powerPopup.activeSelf);
            Menus.ShowPopupMenu(POPUP_MENU_TYPE.POWER_UP);
            Assert.Equal("False|False|True", pop.m_standardPopup.activeSelf + "|" + pop.m_infoPopup.activeSelf + "|" + pop.m_powerPopup.activeSelf);
        }
    }

    [Fact]
    public void PopupAndRankUpScreen_TakeTheTouchesOfTheMenusBelow_PopupButtonsTaken() {
        using (GameHost game = new GameHost()) {
            game.Wait(1f);
            EngineHost.PressKey(KeyCode.Escape); // the quit popup over the main menu
            EngineHost.Frame();
            // Tap returns false when the touch never reaches the button beneath the popup.
            Assert.False(game.Tap("PlayButton"));
            Assert.True(game.Tap("NoButton"));
            game.Wait(0.5f);
            // At rank 1 a score of 10 is enough for a rank-up, as the next assert shows.
            game.EndRound(10); // a rank-up: its screen over the end menu
            Assert.True(Menus.m_endMenu.m_rankUpMenu.gameObject.activeSelf);
            // Touchable checks whether a button can be reached without tapping it.
            Assert.False(GameHost.Touchable("RestartButton"));
        }
    }

    [Fact]
    public void Achievements_OwnIdForEachPowerTierAndMedal() {
        using (new GameHost()) {
            // Achievement id mapped to percent done; recording the count first lets earlier
            // entries stand.
            Dictionary<string, double> done = PlayGamesPlatform.Instance.Achievements;
            int before = done.Count;
            for (int i = 0; i < (int)P.TOTAL; i++)
                for (int tier = 1; tier <= 3; tier++) AchievementHelper.ReportPowerUpAchievement((P)i, tier);
            // Thirty new ids: ten powers times three tiers, each with its own id.
            Assert.Equal(before + 30, done.Count);
            AchievementHelper.ReportPowerUpAchievement(P.LASER, 4); // past the top tier: the top tier's id
            // TOTAL is not a power and adds nothing.
            AchievementHelper.ReportPowerUpAchievement(P.TOTAL, 1);
            Assert.Equal(before + 30, done.Count);
            // That makes 22 calls from -1 to 20, but only 20 new ids appear.
            for (int badge = -1; badge <= 20; badge++) AchievementHelper.ReportBadgeAchievement(badge);
            Assert.Equal(before + 50, done.Count);
            // Every achievement reported is at 100 percent.
            Assert.All(done.Values, v => Assert.Equal(100d, v));
        }
    }
}
