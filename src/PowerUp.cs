/*
 * Pickup that carries a power type, duration and tier set through SetPowerUp, plays its animations
 * while enabled, and reports itself when the player's ring touches it. OnEnable builds the
 * scale-in and glow-spin tweens once and restarts them on later enables; OnDisable pauses them, so
 * the same object can be reused by toggling its active state. On pickup it raises
 * OnPowerUpPickedUpCallback, plays the effect and sound, then deactivates itself.
 * GetPowerUpIconName maps a type to a sprite name.
 */
using UnityEngine;
using DG.Tweening;

public class PowerUp : MonoBehaviour {
    public delegate void PowerUpDelegate(PowerUp powerup);
    public event PowerUpDelegate OnPowerUpPickedUpCallback;

    public tk2dBaseSprite m_powerSprite;
    public tk2dBaseSprite m_glowEft;
    public float m_size = 40f;

    private int m_tier;
    private POWER_UP_TYPE m_type;
    private float m_powerDuration;
    private Tweener m_glowTweener;
    private Tweener m_scaleTweener;

    void Awake() {
        
    }

    public POWER_UP_TYPE PowerUpType {
        get {
            return m_type;
        }
    }

    public float Size {
        get {
            return m_size;
        }
    }

    public float PowerDuration {
        get {
            return m_powerDuration;
        }
    }

    public int Tier {
        get {
            return m_tier;
        }
    }

    void OnEnable() {
        if (m_scaleTweener == null) {
            m_powerSprite.transform.localScale = Vector3.zero;
            // SetAutoKill(false) keeps the tween alive after it completes, which the Restart
            // branch depends on. The first enable zeroes the scale so the sprite grows from
            // nothing to 1 over 0.3 seconds.
            m_scaleTweener = TweenUtils.ScaleTo(m_powerSprite, 1f, 0.3f, true).SetEase(Ease.OutBack, 5f).SetAutoKill(false);
        }
        else {
            m_scaleTweener.Restart(true);
        }

        if (m_glowTweener == null) {
            m_glowTweener = TweenUtils.RotateInfinite(m_glowEft.transform, -10f).SetAutoKill(false);
        }
        else {
            m_glowTweener.Restart(true);
        }
    }

    void OnDisable() {
        // Pausing rather than killing keeps both tweens available for the next OnEnable.
        if (m_glowTweener != null) {
            m_glowTweener.Pause();
        }

        if (m_scaleTweener != null) {
            m_scaleTweener.Pause();
        }
    }

    public void SetPowerUp(POWER_UP_TYPE type, float duration, int tier) {
        m_type = type;
        m_powerDuration = duration;
        m_tier = tier;
    }

    public void OnTriggerEnter2D(Collider2D coll) {
        if (coll.gameObject.CompareTag("PlayerRing")) {
            // The callback fires before the object is disabled, so listeners receive the PowerUp
            // while it is still active.
            if (OnPowerUpPickedUpCallback != null) {
                OnPowerUpPickedUpCallback(this);
            }

            // The object tagged PlayerRing must carry a Player component, because player.Weapon is
            // read without a null check.
            Player player = coll.gameObject.GetComponent<Player>();
            MonoSingleton<EffectManager>.Instance.ShowPowerUpDeadEffect(player.Weapon.transform);
            MonoSingleton<AudioManager>.Instance.PlaySFX(SFX.COLLECT_POWER_UP);
            gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Types with no case log a warning and return an empty string.
    /// </summary>
    public static string GetPowerUpIconName(POWER_UP_TYPE type) {
        string iconName = string.Empty;
        switch (type) {
            case POWER_UP_TYPE.CHAIN_LIGHTNING:
                iconName = "powerup_link";
                break;
            case POWER_UP_TYPE.CHASER:
                iconName = "powerup_aim";
                break;
            case POWER_UP_TYPE.LASER:
                iconName = "powerup_laser";
                break;
            case POWER_UP_TYPE.LIGHTNING:
                iconName = "powerup_lightning";
                break;
            case POWER_UP_TYPE.MACHINE_GUN:
                iconName = "powerup_machinegun";
                break;
            case POWER_UP_TYPE.METAL_WALL:
                iconName = "powerup_shield";
                break;
            case POWER_UP_TYPE.MIRROR_IMAGE:
                iconName = "powerup_clone";
                break;
            case POWER_UP_TYPE.SHOCKWAVE:
                iconName = "powerup_explosion";
                break;
            case POWER_UP_TYPE.SHOTGUN:
                iconName = "powerup_shotgun";
                break;
            case POWER_UP_TYPE.TIME_SLOW:
                iconName = "powerup_time";
                break;

            default:
                Debug.LogWarning(type + " not found!");
                break;
        }

        return iconName;
    }
}
