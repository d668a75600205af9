/*
 * Plays a self-dismissing rank-up sequence. The overlay and title fade in, then the old rank
 * number slides up and out while the new one slides into its place. An optional power-up or medal
 * unlock is revealed next, and the menu hides itself after m_stayDuration. Call SetRank first,
 * because it hides both unlock visuals, then optionally SetUnlockPowerUp or SetUnlockBadge, then
 * show the menu. Whether an unlock plays depends only on which of m_powerIcon and m_badge is
 * active.
 */
using DG.Tweening;
using UnityEngine;
using System.Collections;

public class RankUpMenu : MenuBase
{
  public tk2dBaseSprite m_overlay;

  public RankBadge m_badge;
  public tk2dSprite m_powerIcon;
  public tk2dTextMesh m_rankTitle;
  public tk2dTextMesh m_rankLabel;
  public tk2dTextMesh m_rankLabel2;

  public tk2dTextMesh m_unlockLabel;

  public ParticleUnscaledTimer m_unlockParticle;

  /// <summary>
  /// Seconds the final result stays on screen before ShowMenuCoroutine calls HideMenu.
  /// </summary>
  public float m_stayDuration = 1f;

  public float m_labelOffsetY = 40f;
  public float m_labelDuration = 0.5f;

  /// <summary>
  /// Starting scale of the unlock label, which shrinks to 1 over m_unlockDuration.
  /// </summary>
  public float m_unlockDefautlScale = 10f;
  public float m_unlockDuration = 0.2f;

  // event
  public delegate void RankUpMenuDelegate(RankUpMenu menu);
  public event RankUpMenuDelegate OnRankUpMenuShown;
  public event RankUpMenuDelegate OnRankUpMenuDismiss;

  public override void Init()
  {
    base.Init();

    // overlay
    UIUtils.SetOpacity(m_overlay, 0f);
  }

  public override void ShowMenu(float duration)
  {
    StartCoroutine(ShowMenuCoroutine(duration));
  }

  public override void HideMenu(float duration)
  {
    m_unlockParticle.SetIsSimulate(false);
    StartCoroutine(HideMenuCoroutine(duration));
  }

  /// <summary>
  /// Stacks the two labels for the roll animation: m_rankLabel sits at y 0 showing rank minus one,
  /// and the hidden m_rankLabel2 sits m_labelOffsetY below showing rank. With rank 5 and offset 40,
  /// 4 sits at 0 and 5 waits at -40.
  /// </summary>
  public void SetRank(int rank)
  {
    m_unlockLabel.gameObject.SetActive(false);
    m_badge.gameObject.SetActive(false);
    m_powerIcon.gameObject.SetActive(false);

    Vector3 pos = m_rankLabel.transform.localPosition;
    pos.y = 0f;
    m_rankLabel.transform.localPosition = pos;
    pos.y -= m_labelOffsetY;
    m_rankLabel2.transform.localPosition = pos;

    m_rankLabel.text = (rank - 1).ToString();
    m_rankLabel2.text = rank.ToString();

    m_rankLabel2.gameObject.SetActive(false);
  }

  public void SetUnlockPowerUp(POWER_UP_TYPE type, int tier)
  {
    m_powerIcon.gameObject.SetActive(true);
    UIUtils.SetOpacity(m_powerIcon, 0f);

    m_unlockLabel.text = MonoSingleton<PowerUpManager>.Instance.GetPowerUpName(type, tier) + " Unlocked";
    m_powerIcon.SetSprite(PowerUp.GetPowerUpIconName(type));
  }

  public void SetUnlockBadge(int rank)
  {
    m_badge.gameObject.SetActive(true);
    UIUtils.SetOpacity(m_badge.Sprite, 0f);

    m_unlockLabel.text = "New Medal Unlocked";
    m_badge.SetRank(rank);
  }

  private IEnumerator PlayRankLabelAnimation()
  {
    MonoSingleton<AudioManager>.Instance.PlaySFX(SFX.LEVEL_UP);

    // first label move up and fade out
    TweenUtils.FadeOut(m_rankLabel, m_labelDuration, true).SetUpdate(true);
    // Both labels rise by m_labelOffsetY: the old one from 0 to +offset, the new one from -offset
    // to 0. SetUpdate(true) keeps them moving while time scale is zero.
    m_rankLabel.transform.DOLocalMoveY(m_labelOffsetY, m_labelDuration).SetUpdate(true);

    // second label move up and fade in
    m_rankLabel2.gameObject.SetActive(true);
    TweenUtils.FadeIn(m_rankLabel2, m_labelDuration, true).SetUpdate(true);
    m_rankLabel2.transform.DOLocalMoveY(0f, m_labelDuration).SetUpdate(true).OnComplete(() =>
    {
      // first label move back and get the rank number
      OnRankLabelTweenEnded();
    });

    // Waits the same length as the tweens so the unlock step starts after the roll; the swap
    // itself happens in the tween's OnComplete.
    yield return StartCoroutine(CoroutineUtil.WaitForRealSeconds(m_labelDuration));
  }

  private IEnumerator PlayUnlockAnimation()
  {
    m_unlockLabel.gameObject.SetActive(true);
    TweenUtils.FadeIn(m_unlockLabel, m_unlockDuration, true).SetUpdate(true);
    m_unlockLabel.transform.localScale = new Vector3(m_unlockDefautlScale, m_unlockDefautlScale, m_unlockDefautlScale);
    m_unlockLabel.transform.DOScale(Vector3.one, m_unlockDuration).SetUpdate(true);

    // Splits m_unlockDuration 96 to 4 so the particles, sound and icon fade start just before the
    // label finishes shrinking. With the default 0.2, that is after 0.192 seconds, then 0.008
    // more.
    yield return StartCoroutine(CoroutineUtil.WaitForRealSeconds(m_unlockDuration * 0.96f));

    m_unlockParticle.SetIsSimulate(true);
    MonoSingleton<AudioManager>.Instance.PlaySFX(SFX.POWER_UNLOCK);

    if (m_powerIcon.gameObject.activeSelf)
    {
      TweenUtils.FadeIn(m_powerIcon, 0.3f, true).SetUpdate(true);
    }
    else if (m_badge.gameObject.activeSelf)
    {
      TweenUtils.FadeIn(m_badge.Sprite, 0.3f, true).SetUpdate(true);
    }

    yield return StartCoroutine(CoroutineUtil.WaitForRealSeconds(m_unlockDuration * 0.04f));
  }

  /// <summary>
  /// Leaves one visible label showing the new rank at y 0, restoring the opacity that m_rankLabel
  /// lost during its fade out.
  /// </summary>
  private void OnRankLabelTweenEnded()
  {
    m_rankLabel.text = m_rankLabel2.text;
    m_rankLabel.transform.localPosition = m_rankLabel2.transform.localPosition;
    UIUtils.SetOpacity(m_rankLabel, 1f);
    m_rankLabel2.gameObject.SetActive(false);
  }

  /// <summary>
  /// OnRankUpMenuShown fires as the fade begins, not after it. The coroutine ends by calling
  /// HideMenu, so callers never need to close this menu.
  /// </summary>
  private IEnumerator ShowMenuCoroutine(float duration)
  {
    TweenUtils.FadeTo(m_overlay, duration, 0.85f).SetUpdate(true);
    FadeInUI(m_rankTitle.gameObject, duration);

    if (OnRankUpMenuShown != null)
    {
      OnRankUpMenuShown(this);
    }

    yield return StartCoroutine(CoroutineUtil.WaitForRealSeconds(duration));

    // animate rank
    yield return StartCoroutine(PlayRankLabelAnimation());
    if (m_powerIcon.gameObject.activeSelf || m_badge.gameObject.activeSelf)
    {
      yield return StartCoroutine(PlayUnlockAnimation());
    }

    // stay for a while
    yield return StartCoroutine(CoroutineUtil.WaitForRealSeconds(m_stayDuration));

    // dismiss
    HideMenu(duration);
  }

  /// <summary>
  /// OnRankUpMenuDismiss fires at the start of the fade; the object is deactivated only after
  /// duration has passed.
  /// </summary>
  private IEnumerator HideMenuCoroutine(float duration)
  {
    TweenUtils.FadeOut(m_overlay, duration).SetUpdate(true);
    FadeOutUI(m_rankTitle.gameObject, duration);

    if (m_powerIcon.gameObject.activeSelf)
    {
      FadeOutUI(m_unlockLabel.gameObject, duration);
      FadeOutUI(m_powerIcon.gameObject, duration);
    }
    else if (m_badge.gameObject.activeSelf)
    {
      FadeOutUI(m_unlockLabel.gameObject, duration);
      FadeOutUI(m_badge.gameObject, duration);
    }

    // dismiss callback
    if (OnRankUpMenuDismiss != null)
    {
      OnRankUpMenuDismiss(this);
    }

    yield return StartCoroutine(CoroutineUtil.WaitForRealSeconds(duration));
    
    gameObject.SetActive(false);
  }

  /// <summary>
  /// Only logs, so the back button cannot cut the sequence short; it runs to its own dismissal.
  /// </summary>
  public override void AndroidBackButtonClicked()
  {
    Debug.Log("Rank Up Menu: BACK");
  }
}
