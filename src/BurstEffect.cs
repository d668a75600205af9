/*
 * Plays a one-shot burst at a given position: it shows a sprite, fades it out and plays a particle
 * system. When the fade completes it raises OnBurstEffectEnded, and Reset then hides the sprite
 * and stops the particle. ShowBulletEffect uses the second particle system, tinted by weapon type
 * and rotated to match a transform.
 */
using UnityEngine;
using DG.Tweening;
using System.Collections;

public class BurstEffect : MonoBehaviour {
    public tk2dBaseSprite m_burstSprite;
    public ParticleSystem m_particle;
    public ParticleSystem m_particle2;

    /// <summary>
    /// The particle system chosen for the current burst. Reset stops this one.
    /// </summary>
    ParticleSystem m_activeParticle;

    public float m_fadeDuration = 0.5f;

    public delegate void BurstEffectDelegate(BurstEffect eft);
    public event BurstEffectDelegate OnBurstEffectEnded;

    public void ShowEffect(Vector3 targetPos, bool useDefaultParticle = true) {
        // When false, the caller must already have set m_activeParticle, as ShowBulletEffect does.
        if (useDefaultParticle) {
            m_activeParticle = m_particle;
        }

        m_burstSprite.gameObject.SetActive(true);
        m_burstSprite.transform.localPosition = targetPos;

        TweenUtils.FadeOut(m_burstSprite, m_fadeDuration, true)
            .OnComplete(() => {
                OnSpriteFadedOut();
            });
        m_activeParticle.Play();
    }

    public void ShowBulletEffect(Transform transform, WEAPON_TYPE type) {
        m_activeParticle = m_particle2;
        SetWeaponParticleColor(type);

        ShowEffect(transform.localPosition, false);
        // Applied after ShowEffect starts the particle. Reset puts it back to identity.
        m_activeParticle.transform.localRotation = transform.localRotation;

        // Sets the sprite's opacity to 0 after the fade has started, so the bullet variant does
        // not show the sprite while the fade still ends the effect.
        UIUtils.SetOpacity(m_burstSprite, 0f, false);
    }

    public void SetWeaponParticleColor(WEAPON_TYPE type) {
        m_activeParticle.startColor = UIUtils.GetWeaponColor (type);
    }

    public void Reset() {
        m_activeParticle.Stop();
        m_activeParticle.transform.localRotation = Quaternion.identity;

        m_burstSprite.gameObject.SetActive(false);
    }

    void OnSpriteFadedOut() {
        if (OnBurstEffectEnded != null) {
            OnBurstEffectEnded(this);
        }
    }

    IEnumerator EffectDoneCoroutine(float delay) {
        // Waits in scaled seconds, then raises the same end event as the fade.
        yield return new WaitForSeconds(delay);

        OnSpriteFadedOut();
    }
}
