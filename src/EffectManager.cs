/*
 * Pools and plays the game's visual effects and world shakes. Awake instantiates fixed numbers of
 * laser-hit sprites, burst effects, lightning controllers and tracker sprites as inactive
 * children. Each Show or Get method pops one and activates it, and it returns to its stack through
 * an event, a coroutine, a fade completion or an explicit Hide call. Shakes are DOTween position
 * shakes on the GameManager world transform: one reusable tweener per transform, plus one looping
 * repeat shake.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class EffectManager : MonoSingleton<EffectManager> {
	public GameObject m_lightningControllerPrefab;
	public GameObject m_burstPrefab;
	public GameObject m_laserDeadPrefab;
	public GameObject m_trackerPrefab;

	public LightningController m_laserLightning;
	public ParticleSystem m_powerUpParticle;
	public Vector3 m_powerUpDeadOffset = new Vector3(0, -40.0f, 0);

	public float m_shakeDuration = 0.15f;
	public int m_vibrato = 20;
	public Vector3 m_shakeStrength = new Vector3(30, 30, 0);

	public float m_repeatShakeDuration = 0.1f;
	public int m_repeatVibrato = 10;
	public Vector3 m_repeatStrength = new Vector3(10, 10, 0);

	private Dictionary<Transform, Tweener> m_shakeTweenDict;
	private Stack<LightningController> m_lightningPool;
	private Stack<ParticleSystem> m_bulletDeadPool;
	private Stack<BurstEffect> m_burstEffectPool;
	private Stack<tk2dBaseSprite> m_laserDeadEffectPool;
	private Stack<tk2dBaseSprite> m_trackerEffectPool;
	private Stack<tk2dBaseSprite> m_shipOverlayPool;

	private Tweener m_shakeRepeatTween;

	protected override void Awake() {
		Transform trans = transform;

		m_shakeTweenDict = new Dictionary<Transform, Tweener>();

		// Init pools
		m_laserDeadEffectPool = new Stack<tk2dBaseSprite>(30);
		// Pool sizes cap how many of each effect can be out at once. Popping an empty Stack throws
		// InvalidOperationException, so more than 30 laser-hit effects alive together will throw.
		for(int i = 0; i < 30; ++i) {
			GameObject go = Instantiate(m_laserDeadPrefab, Vector3.zero, Quaternion.identity);
			go.transform.parent = trans;
			tk2dBaseSprite sprite = go.GetComponent<tk2dBaseSprite>();
			m_laserDeadEffectPool.Push(sprite);
			go.SetActive(false);
		}

		m_burstEffectPool = new Stack<BurstEffect>(40);
		for(int i = 0; i < 40; ++i) {
			GameObject go = Instantiate(m_burstPrefab, Vector3.zero, Quaternion.identity);
			go.transform.parent = trans;
			BurstEffect controller = go.GetComponent<BurstEffect>();
			// Burst effects come back to the pool through this event, so the subscription must
			// exist before any are shown.
			controller.OnBurstEffectEnded += OnBurstEffectEnded;
			m_burstEffectPool.Push(controller);
			go.SetActive(false);
		}

		m_lightningPool = new Stack<LightningController>(15);
		for(int i = 0; i < 15; ++i) {
			GameObject go = Instantiate(m_lightningControllerPrefab, Vector3.zero, Quaternion.identity);
			go.transform.parent = trans;
			LightningController controller = go.GetComponent<LightningController>();
			m_lightningPool.Push(controller);
			go.SetActive(false);
		}

		m_trackerEffectPool = new Stack<tk2dBaseSprite>(15);
		for(int i = 0; i < 15; ++i) {
			GameObject go = Instantiate(m_trackerPrefab, Vector3.zero, Quaternion.identity);
			go.transform.parent = trans;
			tk2dBaseSprite sprite = go.GetComponent<tk2dBaseSprite>();
			m_trackerEffectPool.Push(sprite);
			go.SetActive(false);
		}

		// The laser lightning is a single shared instance outside the pools. It is configured once
		// here and kept inactive until ShowLaser.
		m_laserLightning.SetColorVariation(1);
		m_laserLightning.SetIsSpotVisible(false, true);
		m_laserLightning.gameObject.SetActive(false);
	}

	public void ShakeWorld() {
		Shake(MonoSingleton<GameManager>.Instance.World);
	}

	public void ShakeWorldRepeat() {
		// SetLoops(-1) repeats without end, so the shake continues until StopShakeWorldRepeat
		// kills it. Kill(true) completes the tween before killing it.
		m_shakeRepeatTween = MonoSingleton<GameManager>.Instance.World.DOShakePosition(m_repeatShakeDuration, m_repeatStrength, m_repeatVibrato)
			.SetLoops(-1)
			.SetEase(Ease.Linear);
	}

	public void StopShakeWorldRepeat() {
		m_shakeRepeatTween.Kill(true);
	}

	private void Shake(Transform trans) {
		Tweener tweener = null;
		// Each transform keeps one tweener with auto-kill off so it can be replayed. A shake that
		// is still playing is completed before Restart, so the two do not overlap.
		if(m_shakeTweenDict.ContainsKey(trans)) {
			tweener = m_shakeTweenDict[trans];
			if(tweener.IsPlaying()) {
				tweener.Complete();
			}
		}

		if(tweener != null) {
			tweener.Restart();
		}else{
			tweener = trans.DOShakePosition(m_shakeDuration, m_shakeStrength, m_vibrato)
				.SetEase(Ease.Linear)
				.SetAutoKill(false);
			m_shakeTweenDict.Add(trans, tweener);
		}
	}

	public void ShowLaser(Vector3 from, Vector3 target) {
		m_laserLightning.gameObject.SetActive(true);
		m_laserLightning.SetStartPosition(from);
		m_laserLightning.SetTarget(target);
		m_laserLightning.ShowLightning();
	}

	public tk2dBaseSprite GetTrackerEffect() {
		// The caller owns the tracker until it passes it to HideTrackerEffect. That method
		// reparents the tracker back under this manager in case the caller moved it.
		tk2dBaseSprite sprite = m_trackerEffectPool.Pop();
		sprite.gameObject.SetActive(true);
		return sprite;
	}

	public void HideTrackerEffect(tk2dBaseSprite tracker) {
		tracker.transform.parent = this.transform;
		tracker.gameObject.SetActive(false);
		m_trackerEffectPool.Push(tracker);
	}

	public void HideLaser() {
		m_laserLightning.HideLightning();
		m_laserLightning.gameObject.SetActive(false);
	}

	public void ShowChainLightning(Vector3 from, Vector3 target) {
		LightningController controller = m_lightningPool.Pop();
		controller.gameObject.SetActive(true);
		controller.SetIsSpotVisible(true, true);
		controller.SetStartPosition(from);
		controller.SetTarget(target);
		// WaitForSeconds counts scaled time, so with Time.timeScale at 0.05 the 0.24-second return
		// takes 4.8 real seconds.
		controller.ShowLightning(0.24f);
		StartCoroutine(ReturnLightningToPool(controller, 0.24f));
	}

	public void ShowEnemyDeadEffect(Vector3 target) {
		BurstEffect controller = m_burstEffectPool.Pop();
		controller.gameObject.SetActive(true);
		controller.ShowEffect(target, true);
	}

	public void ShowBulletDeadEffect(Transform target, WEAPON_TYPE type) {
		BurstEffect controller = m_burstEffectPool.Pop();
		controller.gameObject.SetActive(true);
		controller.ShowBulletEffect(target, type);
	}

	public void ShowLaserDeadEffect(Transform target) {
		tk2dBaseSprite sprite = m_laserDeadEffectPool.Pop();
		sprite.gameObject.SetActive(true);
		sprite.transform.localPosition = target.localPosition;
		sprite.transform.localEulerAngles = target.localEulerAngles;

		// The fade runs on unscaled time, so the sprite goes back to the pool after 0.2 real
		// seconds, whatever the slow-motion state.
		TweenUtils.FadeOut(sprite, 0.2f, true).SetUpdate(isIndependentUpdate: true).OnComplete(()=> {
			OnLaserDeadEffectEnded(sprite);
		});
	}

	public void ShowPowerUpDeadEffect(Transform target) {
		// There is only one power-up particle. It is reparented to the target and the offset
		// applies in the target's local space, so a second call moves it away from the first
		// target.
		m_powerUpParticle.transform.parent = target;
		m_powerUpParticle.transform.localPosition = m_powerUpDeadOffset;
		m_powerUpParticle.Play();
	}

	private void OnLaserDeadEffectEnded(tk2dBaseSprite sprite) {
		sprite.gameObject.SetActive(false);
		m_laserDeadEffectPool.Push(sprite);
	}

	private void OnBurstEffectEnded(BurstEffect eft) {
		eft.Reset();
		eft.gameObject.SetActive(false);
		m_burstEffectPool.Push(eft);
	}

	private IEnumerator ReturnLightningToPool(LightningController controller, float delay) {
		yield return new WaitForSeconds(delay);

		controller.gameObject.SetActive(false);
		m_lightningPool.Push(controller);
	}
}
