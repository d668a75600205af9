/*
 * Aims the ship away from a touch point and decides which weapon component is the active one.
 * SetWeapon switches off the current weapon and the extra weapons in m_otherWeaponList, picks the
 * new active weapon, then reparents the highlight area and ship trail under it so they follow it.
 * Activity, visibility and start/stop calls all go to whichever weapon is active at that moment.
 * On death, ShowGameOverAnimation places died-particles on the active weapon and any shown extras,
 * and Reset hides them and zeroes the rotation.
 */
using UnityEngine;
using System.Collections.Generic;

public class Player : MonoBehaviour {
    public List<WeaponBase> m_otherWeaponList;
    public WeaponBasic m_basicWeapon;
    public WeaponBasic m_machineWeapon;
    public WeaponChaser m_chaserWeapon;
    public WeaponLightning m_lightningWeapon;
    public WeaponLaser m_laserWeapon;
    public WeaponShockwave m_shockwaveWeapon;
    public WeaponShotgun m_shotgunWeapon;
    public WeaponChainLightning m_chainLightningWeapon;
    /// <summary>
    /// Index 0 is used for the active weapon and index i + 1 for m_otherWeaponList[i], so with the
    /// extras shown it needs at least Count + 1 entries.
    /// </summary>
    public ParticleSystem[] m_diedParticles;
    public tk2dBaseSprite m_highlightArea;
    public ParticleSystem m_shipTrail;
    public Transform m_centerPoint;

    public WeaponBase Weapon { get { return m_activeWeapon; } }
    /// <summary>
    /// Unity reports local Euler angles in the range 0 to 360, so this never returns a negative
    /// value.
    /// </summary>
    public float Angle { get { return m_transform.localEulerAngles.z; } }

    private Transform m_transform;
    private WeaponBase m_activeWeapon;
    private Vector3 m_defaultHighlightAreaPos;
    private Vector3 m_defaultShipTrailPos;

    private float m_time;
    private bool m_isGodMode;

    void Awake() {
        m_transform = GetComponent<Transform>();
        // Starting on the basic weapon gives the delegating methods below a target before any
        // SetWeapon call.
        m_activeWeapon = m_basicWeapon;
        // These local offsets are reapplied after each reparent in SetWeapon, so the highlight and
        // trail keep the same offset under whichever weapon becomes their parent.
        m_defaultHighlightAreaPos = m_highlightArea.transform.localPosition;
        m_defaultShipTrailPos = m_shipTrail.transform.localPosition;
    }

    public void SetIsWeaponActive(bool value) {
        m_activeWeapon.SetIsActive(value);
    }

    public void SetIsVisible(bool value) {
        m_activeWeapon.SetIsVisible(value);
    }

    public void StopWeapon() {
        m_activeWeapon.SetStartSpawning(false);
    }

    public void StartWeapon() {
        m_activeWeapon.SetStartSpawning(true);
    }

    public void UpdatePosition(Vector2 touchPos) {
        // Negating both components points the ship 180 degrees away from the touch. For example,
        // touchPos (0, 1) gives Atan2(-1, 0) = -pi/2, so z becomes -90 plus
        // GameUtils.SPRITE_ROT_OFFSET.
        float angle = Mathf.Atan2(-touchPos.y, -touchPos.x);
        Vector3 newRot = m_transform.localEulerAngles;
        newRot.z = angle * Mathf.Rad2Deg + GameUtils.SPRITE_ROT_OFFSET;
        m_transform.localEulerAngles = newRot;
    }

    public void SetWeapon(WEAPON_TYPE type) {
        bool hasHighlightArea = true;
        // Turning off the old weapon and every extra first leaves only the chosen weapon active;
        // only MIRROR_IMAGE turns the extras back on. Passing reset false keeps the extras' state.
        m_activeWeapon.SetIsActive(false);
        SetOtherWeaponsEnabled(false, false);
        switch (type) {
            case WEAPON_TYPE.BASIC_WEAPON:
                m_activeWeapon = m_basicWeapon;
                break;

            case WEAPON_TYPE.MACHINE_GUN:
                m_machineWeapon.WeaponType = WEAPON_TYPE.MACHINE_GUN;
                m_activeWeapon = m_machineWeapon;
                break;

            case WEAPON_TYPE.CHASER:
                hasHighlightArea = false;
                m_activeWeapon = m_chaserWeapon;
                break;

            case WEAPON_TYPE.LIGHTNING:
                hasHighlightArea = false;
                m_activeWeapon = m_lightningWeapon;
                break;

            case WEAPON_TYPE.SHOCKWAVE:
                m_activeWeapon = m_shockwaveWeapon;
                break;

            case WEAPON_TYPE.SHOTGUN:
                m_activeWeapon = m_shotgunWeapon;
                break;

            case WEAPON_TYPE.MIRROR_IMAGE:
                // These values are written onto the shared basic weapon, so they stay on it after
                // this call, including when BASIC_WEAPON is selected later.
                m_basicWeapon.m_speed = 360;
                m_basicWeapon.m_spawnDelay = 0.2f;
                m_activeWeapon = m_basicWeapon;
                SetOtherWeaponsEnabled(true);
                break;

            case WEAPON_TYPE.CHAIN_LIGHTNING:
                m_activeWeapon = m_chainLightningWeapon;
                break;

            case WEAPON_TYPE.LASER:
                hasHighlightArea = false;
                m_activeWeapon = m_laserWeapon;
                break;

            default:
                m_activeWeapon = m_basicWeapon;
                break;
        }
        m_activeWeapon.SetIsActive(true);
        // The chaser, lightning and laser cases clear the flag; the highlight is then hidden and
        // stays under its previous parent.
        if (hasHighlightArea) {
            m_highlightArea.transform.parent = m_activeWeapon.transform;
            m_highlightArea.transform.localPosition = m_defaultHighlightAreaPos;
        }
        Color color = UIUtils.GetWeaponColor(type);
        // An alpha of 0.6 keeps the trail partly transparent whatever color UIUtils returns.
        color.a = 0.6f;
        m_shipTrail.startColor = color;
        m_shipTrail.transform.parent = m_activeWeapon.transform;
        m_shipTrail.transform.localPosition = m_defaultShipTrailPos;
        m_highlightArea.gameObject.SetActive(hasHighlightArea);
    }

    /// <summary>
    /// Gives every extra weapon the same active flag, and with reset also calls Reset on each one
    /// after setting the flag.
    /// </summary>
    public void SetOtherWeaponsEnabled(bool value, bool reset = false) {
        for (int i = 0; i < m_otherWeaponList.Count; ++i) {
            if (value) {
                m_otherWeaponList[i].SetIsActive(true);
            }
            else {
                m_otherWeaponList[i].SetIsActive(false);
            }

            if (reset) {
                m_otherWeaponList[i].Reset();
            }
        }
    }

    public void ShowGameOverAnimation() {
        MonoSingleton<AudioManager>.Instance.PlaySFX(SFX.PLAYER_DEAD);
        m_activeWeapon.SetIsActive(false);
        m_diedParticles[0].gameObject.SetActive(true);
        m_diedParticles[0].transform.position = m_activeWeapon.transform.position;
        m_diedParticles[0].Play();
        // The first extra's activeSelf decides for the whole list, and m_otherWeaponList[0] must
        // exist because it is read here without a check.
        if (m_otherWeaponList[0].gameObject.activeSelf) {
            for (int i = 0; i < m_otherWeaponList.Count; ++i) {
                int index = i + 1;
                m_diedParticles[index].gameObject.SetActive(true);
                m_diedParticles[index].transform.position = m_otherWeaponList[i].transform.position;
                m_diedParticles[index].Play();
                m_otherWeaponList[i].SetIsActive(false);
            }
        }
    }

    public void Reset() {
        for (int i = 0; i < m_diedParticles.Length; ++i) {
            m_diedParticles[i].gameObject.SetActive(false);
        }

        transform.localEulerAngles = Vector3.zero;
        // The active weapon is deactivated but left visible. m_activeWeapon stays on whichever
        // weapon was chosen last.
        if (m_activeWeapon != null) {
            SetOtherWeaponsEnabled(false, true);
            m_activeWeapon.Reset();
            m_activeWeapon.SetIsActive(false);
            m_activeWeapon.SetIsVisible(true);
        }
    }
}
