/*
 * Handles the ring wall: an enemy leaving its trigger takes a hit and, unless the shield or god
 * mode is on, costs the session one HP, while a bullet leaving it is deactivated. The shield and
 * slow-motion overlays fade in and out, and each fade-out hides its sprite when it completes. The
 * tweens use SetUpdate(true), which in DOTween runs them on unscaled time, so they keep moving
 * while time is slowed. InitWall sets a hidden, enlarged start state, Reset animates in from it,
 * and ShowGameOverAnimation returns to it.
 */
using UnityEngine;
using DG.Tweening;

public class Wall : MonoBehaviour {
    public tk2dSprite m_rotSprite;
    public tk2dSprite m_shieldSprite;
    public tk2dSprite m_slowMoSprite;
    public ParticleUnscaledTimer m_particle;

    /// <summary>
    /// Read only once in Awake, where it is passed to RotateInfinite; later changes have no effect.
    /// </summary>
    public float m_rotDegreePerSec = -2;

    private tk2dSprite m_sprite;
    private bool m_isInvincible;
    private bool m_isGodMode;
    private Collider2D m_collider;
    private Sequence m_flashSequence;
    private Tweener m_shieldFadeOutTweener;

	void Awake () {
        m_flashSequence = null;
        m_sprite = GetComponent<tk2dSprite>();
        m_collider = GetComponent<Collider2D>();

        m_shieldSprite.gameObject.SetActive(false);
        m_slowMoSprite.gameObject.SetActive(false);
        TweenUtils.RotateInfinite(m_rotSprite.transform, m_rotDegreePerSec).SetUpdate(true);
	}

    public void SetIsInvincible(bool value) {
        // Calls that repeat the current state do nothing, so they don't restart a fade.
        if (m_isInvincible != value) {
            if (value) {
                // A fade-out still running would deactivate the shield again when it completes.
                if (m_shieldFadeOutTweener != null) m_shieldFadeOutTweener.Kill();
                m_shieldSprite.gameObject.SetActive(true);
                TweenUtils.FadeIn(m_shieldSprite, 0.4f, true).SetUpdate(true);
            }
            else {
                // Dropping the shield also pauses any flash still playing on it.
                if (m_flashSequence != null && m_flashSequence.IsPlaying()) {
                    m_flashSequence.Pause();
                }

                if (m_shieldSprite.gameObject.activeSelf) {
                    // The tweener is kept so that raising the shield again can kill this fade
                    // before it hides the sprite.
                    m_shieldFadeOutTweener = TweenUtils.FadeOut(m_shieldSprite, 0.4f).SetUpdate(true).OnComplete(() => {
                        OnSpriteFadedOut(m_shieldSprite);
                    });
                }
            }

            this.m_isInvincible = value;
        }
    }

    /// <summary>
    /// Builds the flash sequence once and restarts it on every call; it does not activate the
    /// shield sprite itself.
    /// </summary>
    public void FlashWallShield() {
        if (m_flashSequence == null) {
            m_flashSequence = TweenUtils.Flash(m_shieldSprite);
        }

        m_flashSequence.Restart(true);
    }

    public void SetSlowMoLinesVisible(bool value) {
        if (value) {
            m_slowMoSprite.gameObject.SetActive(true);
            TweenUtils.FadeIn(m_slowMoSprite, 0.3f, true).SetUpdate(true);
        }
        else {
            // With the sprite already hidden there is nothing to fade, so no tween starts.
            if (m_slowMoSprite.gameObject.activeSelf) {
                TweenUtils.FadeOut(m_slowMoSprite, 0.3f).SetUpdate(true)
                    .OnComplete(() => {
                        OnSpriteFadedOut(m_slowMoSprite);
                    });
            }
        }
    }

    /// <summary>
    /// Opacity 0 and scale 3 match the end state of ShowGameOverAnimation, so Reset's fade-in and
    /// shrink to 1 look the same after either one.
    /// </summary>
    public void InitWall() {
        UIUtils.SetOpacity(m_sprite, 0f);
        UIUtils.SetOpacity(m_rotSprite, 0f);
        Vector3 size = new Vector3(3f, 3f, 3f);
        m_sprite.scale = size;
        m_rotSprite.scale = size;
    }

    public void Reset() {
        m_particle.SetIsSimulate(true);
        m_collider.enabled = true;
        TweenUtils.FadeIn(m_sprite, 0.5f).SetUpdate(true);
        TweenUtils.FadeIn(m_rotSprite, 0.5f).SetUpdate(true);
        TweenUtils.ScaleTo(m_sprite, 1f, 0.3f).SetUpdate(true).SetEase(Ease.OutQuad);
        TweenUtils.ScaleTo(m_rotSprite, 1f, 0.3f).SetUpdate(true).SetEase(Ease.OutQuad);
        // Ending with both overlays off leaves the shield and slow-motion lines hidden after every
        // reset.
        SetIsInvincible(false);
        SetSlowMoLinesVisible(false);
    }

    public void ShowGameOverAnimation(bool animated = true) {
        m_collider.enabled = false;
        m_particle.Stop();
        SetSlowMoLinesVisible(false);

        // Without animation, the sprites jump straight to the end values that the animated branch
        // tweens toward.
        if (animated) {
            TweenUtils.FadeOut(m_sprite, 0.5f).SetUpdate(true);
            TweenUtils.FadeOut(m_rotSprite, 0.5f).SetUpdate(true);
            TweenUtils.ScaleTo(m_sprite, 3f, 0.5f).SetUpdate(true).SetEase(Ease.OutQuad);
            TweenUtils.ScaleTo(m_rotSprite, 3f, 0.5f).SetUpdate(true).SetEase(Ease.OutQuad);
        }
        else {
            UIUtils.SetOpacity(m_sprite, 0f);
            UIUtils.SetOpacity(m_rotSprite, 0f);
            UIUtils.SetScale(m_sprite, 3f);
            UIUtils.SetScale(m_rotSprite, 3f);
        }
    }

    /// <summary>
    /// The hit counts on exit from the trigger, not on entry. HP drops only when TakeDamage returns
    /// true, and only then is the enemy deactivated; an already dead enemy is ignored.
    /// </summary>
    void OnTriggerExit2D(Collider2D coll) {
        if (coll.gameObject.CompareTag("Enemy")) {
            Enemy enemy = coll.gameObject.GetComponent<Enemy>();
            if (!enemy.IsDied) {
                if (enemy.TakeDamage(1)) {
                    if (!m_isInvincible && !m_isGodMode) {
                        GameSession.Instance.IncreaseHP(-1);
                    }
                    enemy.Deactivate();
                }
            }
        }
        else if (coll.gameObject.CompareTag("Bullet")) {
            BulletBase bullet = coll.gameObject.GetComponent<BulletBase>();
            bullet.Deactivate();
        }
    }

    private void OnSpriteFadedOut(tk2dBaseSprite sprite) {
        sprite.gameObject.SetActive(false);
    }

    /// <summary>
    /// Sets the flag that OnTriggerExit2D checks alongside the shield before taking HP.
    /// </summary>
    public void _SetIsGodMode(bool value) {
        m_isGodMode = value;
    }
}
