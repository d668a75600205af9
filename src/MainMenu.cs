/*
 * Title screen: shows the rank label, logo and buttons, and forwards play, settings, achievements
 * and leaderboards to the managers. Its popup handler is added once in Init and acts only on the
 * quit-game confirmation that the Back key opens.
 */
using UnityEngine;

public class MainMenu : MenuBase
{
    public tk2dTextMesh m_rankLabel;
    public tk2dBaseSprite m_logoSprite;
    public tk2dBaseSprite m_playButton;
    public tk2dBaseSprite m_settingButton;
    public tk2dBaseSprite m_leaderboardButton;
    public tk2dBaseSprite m_leaderboardIcon;

    public tk2dBaseSprite m_achievementButton;
    public tk2dBaseSprite m_achievementIcon;

    public override void Init()
    {
        base.Init();

        // Subscribed for the menu's lifetime, unlike EndMenu, which subscribes on each show; this
        // handler ignores other popup types.
        MonoSingleton<MenuManager>.Instance.GetPopupMenu().PopupMenuButtonCallback += PopupMenuButtonCallback;

        m_achievementIcon.SetSprite("iconachievement_gp");
        m_leaderboardIcon.SetSprite("iconleader_gp");
    }

    public override void ShowMenu(float duration)
    {
        // Rank 1 shows no label; higher ranks read, for example, LEVEL 3.
        if (MonoSingleton<PlayerData>.Instance.GetRank() > 1)
        {
            m_rankLabel.gameObject.SetActive(true);
            m_rankLabel.text = "LEVEL " + MonoSingleton<PlayerData>.Instance.GetRank();
            FadeInUI(m_rankLabel.gameObject, duration);
        }
        else
        {
            m_rankLabel.gameObject.SetActive(false);
        }

        FadeInUI(m_logoSprite.gameObject, duration);
        FadeInUI(m_playButton.gameObject, duration);
        FadeInUI(m_settingButton.gameObject, duration);
        FadeInUI(m_leaderboardButton.gameObject, duration);
        FadeInUI(m_achievementButton.gameObject, duration);
    }

    public override void HideMenu(float duration)
    {
        // Fades the label only when ShowMenu activated it.
        if (m_rankLabel.gameObject.activeSelf)
        {
            FadeOutUI(m_rankLabel.gameObject, duration);
        }
        FadeOutUI(m_logoSprite.gameObject, duration);
        FadeOutUI(m_playButton.gameObject, duration);
        FadeOutUI(m_settingButton.gameObject, duration);
        FadeOutUI(m_leaderboardButton.gameObject, duration);
        FadeOutUI(m_achievementButton.gameObject, duration);
    }

    #region 
    public void PlayButtonClicked(tk2dUIItem item)
    {
        MonoSingleton<MenuManager>.Instance.StartGame();
    }

    public void SettingButtonClicked(tk2dUIItem item)
    {
        MonoSingleton<MenuManager>.Instance.SetMenuState(MENU_STATE.SETTING_MENU);
    }

    public void AchievementButtonClicked(tk2dUIItem item)
    {
        MonoSingleton<GSManager>.Instance.ShowAchievementUI();
    }


    public void LeaderboardButtonClicked(tk2dUIItem item)
    {
        MonoSingleton<GSManager>.Instance.ShowLeaderboardUI();
    }
    #endregion

    private void PopupMenuButtonCallback(PopupMenu popup, bool isConfirm)
    {
        if (popup.PopupMenuType == POPUP_MENU_TYPE.QUIT_GAME)
        {
            // Confirm quits the application; either way the popup is hidden.
            if (isConfirm)
            {
                Application.Quit();
            }

            MonoSingleton<MenuManager>.Instance.HidePopupMenu();
        }
    }

    public override void AndroidBackButtonClicked()
    {
        MonoSingleton<MenuManager>.Instance.ShowPopupMenu(POPUP_MENU_TYPE.QUIT_GAME);
    }
}
