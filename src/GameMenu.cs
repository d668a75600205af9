/*
 * Shows the active power-up during play: SetPowerUp slides its icon and name in from below,
 * FlashPowerUp blinks both, and ClearPowerUp stops the blink and slides the icon out. The two
 * flash sequences are created on the first FlashPowerUp and then reused. ShowMenu and HideMenu
 * fade the icon only when a sequence exists and is not playing.
 */
using UnityEngine;
using DG.Tweening;

public class GameMenu : MenuBase
{
    public tk2dTextMesh m_powerUpLabel;
    public tk2dSprite m_powerIcon;

    /// <summary>
    /// Slide heights for the icon: it enters from y -200 and stops at 70, moving over 0.3 seconds.
    /// </summary>
    public float m_powerOnScreenY = 70f;
    public float m_powerOffScreenY = -200f;

    private Sequence m_flashIconSeq;
    private Sequence m_flashLabelSeq;

    public override void Init ()
    {
        base.Init ();

        m_flashIconSeq = null;
        m_flashLabelSeq = null;

        // Initial should be off (without power up)
        m_powerIcon.gameObject.SetActive(false);
    }

    public override void ShowMenu(float duration)
    {
        // Nothing fades before the first flash, and while a flash plays it keeps control of the
        // icon's opacity.
        if (m_flashIconSeq != null)
        {
            if (!m_flashIconSeq.IsPlaying())
            {
                FadeInUI(m_powerIcon.gameObject, duration);
            }
        }
    }

    public override void HideMenu(float duration)
    {
        if (m_flashIconSeq !=  null)
        {
            if (!m_flashIconSeq.IsPlaying())
            {
                FadeOutUI(m_powerIcon.gameObject, duration);
            }
        }
    }

    public void SetPowerUp(PowerUp power)
    {
        m_powerIcon.gameObject.SetActive(true);

        m_powerUpLabel.text = MonoSingleton<PowerUpManager>.Instance.GetPowerUpName(power.PowerUpType, power.Tier);
        m_powerIcon.SetSprite(PowerUp.GetPowerUpIconName(power.PowerUpType));

        Vector3 pos = m_powerIcon.transform.localPosition;
        pos.y = m_powerOffScreenY;
        m_powerIcon.transform.localPosition = pos;

        m_powerIcon.transform.DOLocalMoveY(m_powerOnScreenY, 0.3f, false).SetUpdate(true);
    }

    public void FlashPowerUp()
    {
        // If there is no flashing recorded, start a sequence
        if (m_flashIconSeq == null)
        {
            // Built once; later calls only restart them, so icon and label blink from the same
            // starting point.
            m_flashIconSeq = TweenUtils.Flash(m_powerIcon, 0.12f);
            m_flashLabelSeq = TweenUtils.Flash(m_powerUpLabel, 0.12f);          // this should be synchronous with the sprite opacity
        }

        m_flashIconSeq.Restart(true);
        m_flashLabelSeq.Restart(true);
    }

    public void ClearPowerUp(bool animated)
    {
        // Needs an earlier FlashPowerUp, since both sequences are null until then.
        m_flashIconSeq.Pause();
        m_flashLabelSeq.Pause();

        // Full opacity is restored because the pause can stop a flash midway with the icon faded.
        UIUtils.SetOpacity(m_powerIcon, 1.0f, false);
        UIUtils.SetOpacity(m_powerUpLabel, 1.0f);

        if (animated)
        {
            m_powerIcon.transform.DOLocalMoveY(m_powerOffScreenY, 0.3f, false).SetUpdate(true).OnComplete(() => OnPowerUpIconHidden());
        }
        else
        {
            // Without animation the icon is deactivated at once.
            OnPowerUpIconHidden();
        }
    }

    private void OnPowerUpIconHidden()
    {
        m_powerIcon.gameObject.SetActive(false);
    }

    public override void AndroidBackButtonClicked()
    {
        // in game, do nothing
        Debug.Log("Game Menu: BACK");
    }
}
