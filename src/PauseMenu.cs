/*
 * Pause overlay: shows the title, best score, quit and audio buttons. The audio icon follows the
 * music setting. Quitting, from the button or the Back key, may show an interstitial, fades the
 * music, stops the game and returns to the main menu.
 */
using UnityEngine;

public class PauseMenu : MenuBase
{
    public tk2dTextMesh m_pauseTitle;
    public tk2dTextMesh m_topScoreLabel;
    public tk2dBaseSprite m_quitButton;
    public tk2dBaseSprite m_audioButton;
    public tk2dBaseSprite m_audioIcon;

    public override void Init()
    {
        base.Init();

        UpdateAudioButtonIcon();
    }

    public override void ShowMenu(float duration)
    {
        // Refreshed on each show so it matches the best score stored so far.
        m_topScoreLabel.text = UIUtils.GetBestScoreLabel(MonoSingleton<PlayerData>.Instance.GetTopScore());
        FadeInUI(m_pauseTitle.gameObject, duration);
        FadeInUI(m_topScoreLabel.gameObject, duration);
        FadeInUI(m_quitButton.gameObject, duration);
        FadeInUI(m_audioButton.gameObject, duration);
    }

    public override void HideMenu(float duration)
    {
        FadeOutUI(m_pauseTitle.gameObject, duration);
        FadeOutUI(m_topScoreLabel.gameObject, duration);
        FadeOutUI(m_quitButton.gameObject, duration);
        FadeOutUI(m_audioButton.gameObject, duration);
    }

    private void UpdateAudioButtonIcon()
    {
        // Called in Init and after each toggle, so the icon always shows the current music state.
        if (MonoSingleton<AudioManager>.Instance.GetMusicOn())
        {
            m_audioIcon.SetSprite("iconaudioon");
        }
        else
        {
            m_audioIcon.SetSprite("iconaudiooff");
        }
    }

    // TK2D UI calls
    public void AudioButtonClicked(tk2dUIItem item)
    {
        MonoSingleton<AudioManager>.Instance.ToggleAudioOn();
        UpdateAudioButtonIcon();
    }

    public void QuitButtonClicked(tk2dUIItem item)
    {
        // An interstitial comes on every quit while ads are on; there is no ad counter check here,
        // unlike in EndMenu.
        if (!MonoSingleton<PlayerData>.Instance.GetIsRemoveAds())
        {
            MonoSingleton<AdManager>.Instance.ShowInterstitialAds();
        }
        MonoSingleton<AudioManager>.Instance.FadeOutBGMVolume();
        MonoSingleton<GameManager>.Instance.StopGame();
        MonoSingleton<MenuManager>.Instance.SetMenuState(MENU_STATE.MAIN_MENU);
    }

    public override void AndroidBackButtonClicked()
    {
        // Back acts as the quit button, passing null as the item.
        QuitButtonClicked(null);
        Debug.Log("Pause Menu: BACK");
    }
}
