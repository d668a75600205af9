/*
 * Drives the end-of-round screen: SetResult saves the score, submits it online unless the player
 * is flagged, and builds a paused experience-bar animation that ShowMenu then starts. The
 * animation is a chain of tweens linked through RunExpBar and OnExpBarTweenDone, with one full-bar
 * segment per rank gained and then a final segment. After each full bar the rank-up popup opens,
 * and it pauses the chain until it is dismissed. ShowMenu and HideMenu add and remove the purchase
 * and popup handlers, show interstitial ads according to the player's ad counter and toggle the
 * leaderboard.
 */
using DG.Tweening;
using PlayFab;
using UnityEngine;
using UnityEngine.UI;

public class EndMenu : MenuBase
{
    public RankUpMenu m_rankUpMenu;
    public tk2dTextMesh m_bestScoreLabel;
    public tk2dTextMesh m_scoreTitle;
    public tk2dTextMesh m_scoreLabel;
    public tk2dTextMesh m_gameOverLabel;
    public LeaderboardUI m_leaderboardUI;
    public tk2dUIItem m_restartButton;
    public tk2dUIItem m_quitButton;
    public tk2dUIItem m_rateButton;
    public tk2dUIItem m_removeAdsButton;

    public tk2dSprite m_newBestSprite;

    public Transform m_lowerRoot;

    public tk2dSprite m_removeAdIcon;
    public Image m_expBarBg;
    public Image m_expBar;
    public float m_expDuration = 0.5f;
    public Transform m_bottomAnchor;

    /// <summary>
    /// Current segment of the bar chain, set by RunExpBar; ShowMenu and RestartButtonClicked use it
    /// without a null check, so SetResult must run before them.
    /// </summary>
    private Tweener m_expTweener;

    // Private variables
    float m_defaultScoreY;
    /// <summary>
    /// Recorded in Start after the restart button is repositioned; ShowNonLeaderboardUI moves the
    /// button back to this height.
    /// </summary>
    float m_defaultRestartY = -1f;
    /// <summary>
    /// True while the rank-up popup is open, so a screen tap cannot fast-forward the bar behind it.
    /// </summary>
    bool m_inputDisabled;
    /// <summary>
    /// Set when ShowMenu shows an interstitial, so QuitButtonClicked does not show a second one for
    /// the same round.
    /// </summary>
    bool m_isAdShown;
    /// <summary>
    /// Set by ShowRankUpPopup; only when it is true does the end of the bar chain offer the rate-us
    /// or purchase reminder.
    /// </summary>
    bool m_isLevelUp;      // leveled up this round

    // Constants
    public int m_rateUsRank = 5;
    /// <summary>
    /// Minimum ranks for the two reminders; rate-us is tried first, and the ad-removal reminder
    /// needs ads still on.
    /// </summary>
    public int m_iapReminderRank = 10;

    public override void Init()
    {
        base.Init();

        m_inputDisabled = false;
        // Captured before any leaderboard slide so ShowNonLeaderboardUI has the resting height to
        // return to.
        m_defaultScoreY = m_scoreTitle.transform.localPosition.y;
        m_leaderboardUI.OnMoreLeaderboardClicked += OnMoreLeaderboardCallback;
        m_leaderboardUI.gameObject.SetActive(false);

        m_rankUpMenu.Init();
        // The rank-up popup's shown and dismissed events pause and resume the bar chain.
        m_rankUpMenu.OnRankUpMenuShown += OnRankUpMenuShown;
        m_rankUpMenu.OnRankUpMenuDismiss += OnRankUpMenuDismiss;

        MonoSingleton<PlayFabManager>.Instance.OnTopScoreUpdatedCallback += OnTopScoreUpdatedCallback;
    }

    void Start()
    {
        Vector3 pos = m_restartButton.transform.localPosition;
        pos.y = m_bottomAnchor.transform.localPosition.y * 0.5f - 7f;       // restart button should be half of the distance between bottom anchor and middle
        m_restartButton.transform.localPosition = pos;
        // With the bottom anchor at y -400 the button lands at -400 * 0.5 - 7 = -207, and that
        // value becomes the default.
        m_defaultRestartY = m_restartButton.transform.localPosition.y;
    }

    void Update()
    {
        // A tap completes the current segment with callbacks, which runs OnExpBarTweenDone and so
        // starts the next segment or popup at once.
        if (Input.GetMouseButtonDown(0) && !m_inputDisabled && m_expTweener != null && m_expTweener.IsPlaying())
        {          
            m_expTweener.Complete(true);
        }
    }

    public override void ShowMenu(float duration)
    {
        // Added here and removed in HideMenu, so the handlers exist only while the screen is
        // shown; a second show without a hide would add them twice.
        MonoSingleton<IAPManager>.Instance.OnPurchaseResultCompleted += OnPurchaseResultCompleted;
        MonoSingleton<MenuManager>.Instance.GetPopupMenu().PopupMenuButtonCallback += PopupMenuButtonCallback;

        // Always fade out bgm
        MonoSingleton<AudioManager>.Instance.FadeOutBGMVolume();

        m_isLevelUp = false;
        m_expBarBg.enabled = true;
        // Starts the chain that SetResult built and paused.
        m_expTweener.Play();
        m_expBar.enabled = true;

        // Show the UI
        FadeInUI(m_scoreTitle.gameObject, duration);
        FadeInUI(m_restartButton.gameObject, duration);
        FadeInUI(m_removeAdsButton.gameObject, duration);
        FadeInUI(m_quitButton.gameObject, duration);
        FadeInUI(m_rateButton.gameObject, duration);


        // Logged-in players get the leaderboard in place of the game-over label and local best
        // score.
        if (MonoSingleton<PlayFabManager>.Instance.IsLoggedIn)
        {
            m_gameOverLabel.gameObject.SetActive(false);
        }
        else
        {
            m_gameOverLabel.gameObject.SetActive(true);
            m_bestScoreLabel.text = UIUtils.GetBestScoreLabel(MonoSingleton<PlayerData>.Instance.GetTopScore());
            FadeInUI(m_gameOverLabel.gameObject, duration);
        }

        m_leaderboardUI.gameObject.SetActive(MonoSingleton<PlayFabManager>.Instance.IsLoggedIn);

        // Show ads depending whether the user has removed them
        m_isAdShown = false;
        MonoSingleton<PlayerData>.Instance.IncreaseTotalPlays();

        if (!MonoSingleton<PlayerData>.Instance.GetIsRemoveAds())
        {
            // When an interstitial is due it is shown now and the ad counter is reset.
            if (MonoSingleton<PlayerData>.Instance.GetNeedShowAds())
            {
                m_isAdShown = true;
                MonoSingleton<PlayerData>.Instance.ResetAdsCount();
                MonoSingleton<AdManager>.Instance.ShowInterstitialAds();
            }
        }
        else
        {
            Debug.Log("Ads has been removed!");
        }

        if (m_isAdShown)
        {
            m_removeAdIcon.SetSprite("iconnoads");
        }
        else
        {
            m_removeAdIcon.SetSprite("iconnoads_2");
        }

        // Update Gamer Services, check previous progress that can be unlocked from achievement
        if (MonoSingleton<PlayerData>.Instance.GetSaveVersion() == PlayerData.DEFAULT_SAVE_VERSION)
        {
            CheckPreviousAchievements();
            MonoSingleton<PlayerData>.Instance.UpdateSaveVersion();
            Debug.Log("Checking previous achievements");
        }

        UpdateRemoveAdsButton();
    }

    public override void HideMenu(float duration)
    {
        MonoSingleton<IAPManager>.Instance.OnPurchaseResultCompleted -= OnPurchaseResultCompleted;
        MonoSingleton<MenuManager>.Instance.GetPopupMenu().PopupMenuButtonCallback -= PopupMenuButtonCallback;

        m_expBarBg.enabled = false;
        m_expBar.enabled = false;

        // Hide the UI
        FadeOutUI(m_scoreTitle.gameObject, duration);
        FadeOutUI(m_restartButton.gameObject, duration);
        FadeOutUI(m_removeAdsButton.gameObject, duration);
        FadeOutUI(m_quitButton.gameObject, duration);
        FadeOutUI(m_rateButton.gameObject, duration);
        // Matches ShowMenu, which faded the game-over label in only for players not logged in.
        if (!MonoSingleton<PlayFabManager>.Instance.IsLoggedIn)
        {
            FadeOutUI(m_gameOverLabel.gameObject, duration);
        }

        m_leaderboardUI.gameObject.SetActive(false);
    }

    public void SetResult(int score)
    {
        // Call PlayFab to update score
        if (!MonoSingleton<PlayerData>.Instance.GetIsCheater())
        {
            MonoSingleton<PlayFabManager>.Instance.UpdateTopScore(score);
            MonoSingleton<GSManager>.Instance.ReportScore(score, "YOUR_LEADERBOARD_ID");

            // Marks the score as pending until OnTopScoreUpdatedCallback reports a successful
            // upload.
            MonoSingleton<PlayerData>.Instance.SetIsSubmitTopScore(true, score);
            Debug.Log("Updating player score: " + score);
        }

        bool isNewBest = MonoSingleton<PlayerData>.Instance.SetTopScore(score, false);      // We will update offline score first, then if the player is logged in later on, we will update the score on PlayFab server

        if (isNewBest)
        {
            m_newBestSprite.gameObject.SetActive(true);

            // Run Animation
            Vector3 biggerScale = m_newBestSprite.transform.localScale;
            biggerScale.x = 10f;
            biggerScale.y = 10f;

            m_newBestSprite.transform.localScale = biggerScale;
            m_newBestSprite.transform.DOScale(0.7f, 0.3f).SetUpdate(true);

            MonoSingleton<AudioManager>.Instance.PlaySFX(SFX.NEW_HIGHSCORE, 1, 1.0f);
        }
        else
        {
            m_newBestSprite.gameObject.SetActive(false);
        }

        // Update percentage
        m_scoreLabel.text = score.ToString();
        // The bar starts at the percentage before this round's experience; GainExp returns the
        // ranks gained, and the percentage read afterwards becomes the target.
        m_expBar.fillAmount = MonoSingleton<PlayerData>.Instance.GetCurrentExpPercent();
        int rankUpCount = MonoSingleton<PlayerData>.Instance.GainExp(score);
        float targetFill = MonoSingleton<PlayerData>.Instance.GetCurrentExpPercent();

        RunExpBar(targetFill, rankUpCount);
        // Paused right after building so the chain waits for ShowMenu.
        m_expTweener.Pause();
        // Uses the full rank-up count; RunExpBar decremented only its own copy of the int.
        MonoSingleton<PlayerData>.Instance.SetIsAdsTemporaryDisabled(rankUpCount > 0);
    }

    /// <summary>
    /// Slides the score and restart button to y -700 and the lower group to -300 to make room for
    /// the leaderboard; ShowNonLeaderboardUI reverses it.
    /// </summary>
    private void HideNonLeaderboardUI(float duration)
    {
        // Score label/title goes the top
        m_scoreTitle.transform.DOLocalMoveY(-700f, duration, false).SetEase(Ease.OutQuad).SetUpdate(true);
        m_restartButton.transform.DOLocalMoveY(-700f, duration, false).SetEase(Ease.OutQuad).SetUpdate(true);
        m_lowerRoot.DOLocalMoveY(-300f, duration, false).SetEase(Ease.OutQuad).SetUpdate(true);       // move exp bar and buttons down
    }

    private void ShowNonLeaderboardUI(float duration)
    {
        // Returns to the heights recorded in Init and Start, and the lower group to 0.
        m_scoreTitle.transform.DOLocalMoveY(m_defaultScoreY, duration, false).SetEase(Ease.InQuad).SetUpdate(true);
        m_restartButton.transform.DOLocalMoveY(m_defaultRestartY, duration, false).SetEase(Ease.InQuad).SetUpdate(true);
        m_lowerRoot.DOLocalMoveY(0f, duration, false).SetEase(Ease.InQuad).SetUpdate(true);     // move exp bar and buttons to default position
    }

    /// <summary>
    /// Builds one segment: with rank-ups left it fills to full and carries targetFill on, otherwise
    /// it fills to targetFill and passes -1 to end the chain. Example with targetFill 0.4 and two
    /// rank-ups: fill to 1 (one left), fill to 1 (none left), fill to 0.4, stop.
    /// </summary>
    private void RunExpBar(float targetFill, int rankUpCount)
    {
        // Each segment starts with taps enabled; OnRankUpMenuShown disables them again when a
        // popup opens.
        m_inputDisabled = false;

        float nextTargetFill = targetFill;

        // Start with calculating the first tween bar
        if (rankUpCount == 0)
        {
            nextTargetFill = -1f;
            m_expTweener = m_expBar.DOFillAmount(targetFill, m_expDuration).SetUpdate(true);
        }
        else
        {
            m_expTweener = m_expBar.DOFillAmount(1.0f, m_expDuration).SetUpdate(true);
        }

        if (rankUpCount > 0)
        {
            rankUpCount--;
        }

        // The lambda captures the next target and the decremented count for OnExpBarTweenDone.
        m_expTweener.OnComplete(() => OnExpBarTweenDone(nextTargetFill, rankUpCount) );
    }

    /// <summary>
    /// A power-up unlock takes precedence; a badge is checked only when the rank unlocks no
    /// power-up, so one rank shows at most one reward.
    /// </summary>
    private void ShowRankUpPopup(int rank)
    {
        m_isLevelUp = true;
        m_rankUpMenu.gameObject.SetActive(true);
        m_rankUpMenu.SetRank(rank);

        int tier = 0;
        POWER_UP_TYPE newPowerType = MonoSingleton<PowerUpManager>.Instance.GetUnlockPowerUpType(rank, out tier);
        // Any type other than TOTAL counts as an unlock at this rank.
        if (newPowerType != POWER_UP_TYPE.TOTAL)
        {
            // This means this rank can unlock a new power up!
            m_rankUpMenu.SetUnlockPowerUp(newPowerType, tier);
            MonoSingleton<PlayerData>.Instance.SetNewUnlockedPower(newPowerType);
            AchievementHelper.ReportPowerUpAchievement(newPowerType, tier);
        }
        else
        {
            // Can we unlock badge?
            int badgeId = MonoSingleton<PlayerData>.Instance.GetUnlockBadge(rank);
            // Only non-negative badge ids are shown and reported.
            if (badgeId >= 0)
            {
                m_rankUpMenu.SetUnlockBadge(badgeId);
                AchievementHelper.ReportBadgeAchievement(badgeId);
            }
        }

        m_rankUpMenu.ShowMenu(0.2f);
    }

    private void CheckPreviousAchievements()
    {
        // Walks every power-up type below TOTAL and reports each one whose tier is above 0.
        for (int i = 0; i < (int)(POWER_UP_TYPE.TOTAL); i++ )
        {
            POWER_UP_TYPE pType = (POWER_UP_TYPE)(i);
            int tier = MonoSingleton<PowerUpManager>.Instance.GetPowerUpTier(pType);
            if (tier > 0)
            {
                AchievementHelper.ReportPowerUpAchievement(pType, tier);
            }
        }
    }

    private void UpdateRemoveAdsButton()
    {
        // Called on each show and after each purchase result, so the button disappears once ads
        // are removed.
        if (MonoSingleton<PlayerData>.Instance.GetIsRemoveAds())
        {
            m_removeAdsButton.gameObject.SetActive(false);
        }
        else
        {
            m_removeAdsButton.gameObject.SetActive(true);
        }
    }

    private void OnRankUpMenuShown(RankUpMenu menu)
    {
        // Pauses the running segment while the popup is open; OnRankUpMenuDismiss resumes it.
        m_inputDisabled = true;

        if (m_expTweener != null)
        {
            if (m_expTweener.IsPlaying())
            {
                m_expTweener.Pause();
            }
        }
    }

    private void OnRankUpMenuDismiss(RankUpMenu menu)
    {
        m_inputDisabled = false;

        if (m_expTweener != null)
        {
            m_expTweener.Play();
        }
    }

    private void OnExpBarTweenDone(float nextTargetFill, int rankUpCount)
    {
        // A non-negative target means a full bar just finished: the bar restarts from empty, and
        // the next segment is built before the popup, so the pause on popup shown hits that new
        // segment.
        if (nextTargetFill >= 0f)
        {
            m_expBar.fillAmount = 0f;
            RunExpBar(nextTargetFill, rankUpCount);

            // Calculate rank
            int rank = MonoSingleton<PlayerData>.Instance.GetRank() - rankUpCount;
            ShowRankUpPopup(rank);
        }
        else
        {
            // Chain finished: reminders come only after a level-up this round, and at most one of
            // them per round.
            if (m_isLevelUp)
            {
                // Check for star rating
                if (MonoSingleton<PlayerData>.Instance.GetRatedUs() == REMINDER_STATE.NOT_SHOWN && MonoSingleton<PlayerData>.Instance.GetRank() >= m_rateUsRank)
                {
                    MonoSingleton<MenuManager>.Instance.ShowPopupMenu(POPUP_MENU_TYPE.RATE_US);
                }
                else if (MonoSingleton<PlayerData>.Instance.GetIAPReminder() == REMINDER_STATE.NOT_SHOWN && MonoSingleton<PlayerData>.Instance.GetRank() >= m_iapReminderRank && !MonoSingleton<PlayerData>.Instance.GetIsRemoveAds())
                {
                    MonoSingleton<MenuManager>.Instance.ShowPopupMenu(POPUP_MENU_TYPE.IAP_REMINDER);
                }
            }
        }
        
    }

    private void OnTopScoreUpdatedCallback(bool success, PlayFabErrorCode errorCode)
    {
        // On failure the pending flag set in SetResult stays set.
        if (success)
        {
            MonoSingleton<PlayerData>.Instance.SetIsSubmitTopScore(false, 0);
        }
    }

    private void OnMoreLeaderboardCallback(bool show, float duration)
    {
        if (show)
        {
            HideNonLeaderboardUI(duration);
        } else
        {
            ShowNonLeaderboardUI(duration);
        }
    }

    #region TK2D UI Event

    public void RestartButtonClicked(tk2dUIItem item)
    {
        // A press during the bar animation completes the current segment with callbacks; only a
        // press with no segment playing restarts the game.
        if (m_expTweener.IsPlaying())
        {
            m_expTweener.Complete(true);        // Complete the animation and call the delegate
        }
        else
        {
            MonoSingleton<GameManager>.Instance.ResetGame();
        }
    }

    public void RateButtonClicked(tk2dUIItem item)
    {
        MonoSingleton<PlayerData>.Instance.SetRatedUs(REMINDER_STATE.DONE);
        Global.OpenRateUsPage();
    }

    public void QuitButtonClicked(tk2dUIItem item)
    {
        if (item == null)
        {
            // No event, probably from Android Back key
            MonoSingleton<AudioManager>.Instance.PlaySFX(SFX.BUTTON_CLICK);
        }

        // On quit an interstitial is shown only while ads are on and none was shown when this
        // screen opened.
        if (!MonoSingleton<PlayerData>.Instance.GetIsRemoveAds())
        {
            // Must success loading from previous ads call. Let's trigger ads now
            if (!m_isAdShown)
            {
                MonoSingleton<AdManager>.Instance.ShowInterstitialAds();
            }
        }

        MonoSingleton<GameManager>.Instance.StopGame();
        MonoSingleton<MenuManager>.Instance.SetMenuState(MENU_STATE.MAIN_MENU);
    }

    public void RemoveAdsButtonClicked(tk2dUIItem item)
    {
        MonoSingleton<MenuManager>.Instance.ShowPopupMenu(POPUP_MENU_TYPE.IAP_NO_ADS);
    }
    #endregion

    private void OnPurchaseResultCompleted(bool success, string id)
    {
        // Only reacts while the end screen's object is active.
        if (gameObject.activeSelf)
        {
            UpdateRemoveAdsButton();

            if (success)
            {
                MonoSingleton<MenuManager>.Instance.ShowPopupMenu(POPUP_MENU_TYPE.MESSAGE, "Purchase Success");
            }
            else
            {
                MonoSingleton<MenuManager>.Instance.ShowPopupMenu(POPUP_MENU_TYPE.MESSAGE, "Purchase Failed");
            }
        }
        
    }

    private void PopupMenuButtonCallback(PopupMenu popup, bool isConfirm)
    {
        // Confirming starts the purchase behind a processing popup; the outcome arrives through
        // OnPurchaseResultCompleted.
        if (popup.PopupMenuType == POPUP_MENU_TYPE.IAP_NO_ADS)
        {
            if (isConfirm)
            {
                if (MonoSingleton<IAPManager>.Instance.IsInitialized())
                {

                    MonoSingleton<MenuManager>.Instance.ShowPopupMenu(POPUP_MENU_TYPE.PROCESSING);
                    MonoSingleton<IAPManager>.Instance.BuyRemoveAds();
                }
                else
                {
                    MonoSingleton<MenuManager>.Instance.ShowPopupMenu(POPUP_MENU_TYPE.MESSAGE, "Unable to Connect to IAP");
                }
            }
            else
            {
                MonoSingleton<MenuManager>.Instance.HidePopupMenu();
            }
        }
        else if (popup.PopupMenuType == POPUP_MENU_TYPE.MESSAGE)
        {
            MonoSingleton<MenuManager>.Instance.HidePopupMenu();
        }
        else if (popup.PopupMenuType == POPUP_MENU_TYPE.RATE_US)
        {
            // Either way we did not remind of this anymore
            if (isConfirm)
            {
                MonoSingleton<PlayerData>.Instance.SetRatedUs(REMINDER_STATE.DONE);
                Global.OpenRateUsPage();
                Debug.Log("Rated");
            }
            else
            {
                MonoSingleton<PlayerData>.Instance.SetRatedUs(REMINDER_STATE.REMINDED);
                Debug.Log("Rated Cancelled");
            }

            MonoSingleton<MenuManager>.Instance.HidePopupMenu();
        }
        else if (popup.PopupMenuType == POPUP_MENU_TYPE.IAP_REMINDER)
        {
            // Either way we did not remind of this anymore
            if (isConfirm)
            {
                MonoSingleton<PlayerData>.Instance.SetIAPReminder(REMINDER_STATE.DONE);
                // Replaces the reminder with the ad-removal popup instead of hiding it, so the
                // next answer goes through the IAP_NO_ADS branch.
                MonoSingleton<MenuManager>.Instance.ShowPopupMenu(POPUP_MENU_TYPE.IAP_NO_ADS);
                Debug.Log("Shown IAP");
            }
            else
            {
                MonoSingleton<PlayerData>.Instance.SetIAPReminder(REMINDER_STATE.REMINDED);
                MonoSingleton<MenuManager>.Instance.HidePopupMenu();
                Debug.Log("Rated Cancelled");
            }
        }
    }

    public override void AndroidBackButtonClicked()
    {
        // The rank-up screen is not on the menu stack; while it shows, the back key is its own.
        if (m_rankUpMenu.gameObject.activeSelf)
        {
            m_rankUpMenu.AndroidBackButtonClicked();
            return;
        }
        // Otherwise Back acts as the quit button, with a null item so the click sound is played
        // there.
        QuitButtonClicked(null);
    }
}
