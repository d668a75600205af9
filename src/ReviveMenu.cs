/*
 * Offers a second chance after a run ends: a rewarded video ad revives the player, while cancel
 * moves on to the end menu. The ad result arrives later through the AdManager event that Init
 * subscribes to.
 */
using UnityEngine;

public class ReviveMenu : MenuBase
{
  public tk2dTextMesh m_title;
  public tk2dTextMesh m_scoreLabel;

  public tk2dUIItem m_adsButton;
  public tk2dUIItem m_cancelButton;

  public tk2dTextMesh m_freeLabel;

  private tk2dBaseSprite m_adsSprite;

  public override void Init()
  {
    base.Init();

    m_adsSprite = m_adsButton.GetComponent<tk2dBaseSprite>();

    MonoSingleton<AdManager>.Instance.OnVideoAdDone += OnVideoAdDone;
  }

  public override void ShowMenu(float duration)
  {
    // ads
    if ((Singleton<GameSession>.Instance.HasWatchAds() == false) && 
        (MonoSingleton<AdManager>.Instance.IsVideoAdReady == true))
    {
      m_adsSprite.color = Color.white;
      EnableButton(m_adsButton);
    }
    else
    {
      m_adsSprite.color = Color.gray;
      DisableButton(m_adsButton);
    }

    // free
    m_freeLabel.gameObject.SetActive(MonoSingleton<PlayerData>.Instance.GetRank() > 1);

    // score
    m_scoreLabel.text = "SCORE: " + Singleton<GameSession>.Instance.GetScore().ToString();

    FadeInUI(m_title.gameObject, duration);
    FadeInUI(m_scoreLabel.gameObject, duration);
    FadeInUI(m_adsButton.gameObject, duration);
    FadeInUI(m_cancelButton.gameObject, duration);
    FadeInUI(m_freeLabel.gameObject, duration);
  }

  public override void HideMenu(float duration)
  {
    FadeOutUI(m_title.gameObject, duration);
    FadeOutUI(m_scoreLabel.gameObject, duration);
    FadeOutUI(m_adsButton.gameObject, duration);
    FadeOutUI(m_cancelButton.gameObject, duration);
    FadeOutUI(m_freeLabel.gameObject, duration);
  }

  // event
  public void AdsButtonClicked(tk2dUIItem item)
  {
    MonoSingleton<AdManager>.Instance.ShowRewardedAd();
  }

  public void CancelButtonClicked(tk2dUIItem item)
  {
    // A null item comes from the back button, which gets its click sound here.
    if (item == null)
    {
      MonoSingleton<AudioManager>.Instance.PlaySFX(SFX.BUTTON_CLICK);
    }

    MonoSingleton<MenuManager>.Instance.SetMenuState(MENU_STATE.END_MENU, false);
  }

  /// <summary>
  /// An ad that does not succeed changes nothing and leaves the menu open. Success marks the
  /// session as having watched an ad, then revives.
  /// </summary>
  private void OnVideoAdDone(bool success)
  {
    if (success == true)
    {
      Singleton<GameSession>.Instance.SetHasWatchAds(true);
      MonoSingleton<GameManager>.Instance.Revive();
    }
  }

  public override void AndroidBackButtonClicked()
  {
    CancelButtonClicked(null);
  }
}
