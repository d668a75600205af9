/*
 * Drives the game camera and the global time scale with DOTween. While the camera is active and
 * the mouse button is held, it pans toward a point scaled from the player's weapon position.
 * Toggling activity swaps between a zoomed-in view at normal time and a zoomed-out view in slow
 * motion, centred on the origin. Each animation keeps one tweener, which is killed before a
 * replacement starts, and boolean flags stop repeated zoom or slow-motion requests from restarting
 * a tween. All tweens update independently of Time.timeScale, so they run at real speed even while
 * this class slows the game.
 */
using UnityEngine;
using DG.Tweening;

public class CameraManager : MonoSingleton<CameraManager> {
	public Camera m_camera;
	public tk2dCamera m_camera2d;
	public float m_cameraOffset = 15.0f;
	public float m_camMoveDuration = 0.2f;
	public float m_camZoomDuration = 0.2f;
	public float m_camInitialZoom = 0.8f;
	public float m_camUpdateDistThres = 10.0f;

	public float m_slowMoEnterDuration = 0.5f;
	public float m_slowMoExitDuration = 0.5f;
	public float m_slowMoTimeScale = 0.05f;

	private const float CAM_AFTER_ZOOM = 1.0f;

	private Tweener m_slowMoTweener;
	private bool m_isSlowMo;

	private Vector3 m_cameraPos;
	private Tweener m_camTweener;
	private Tweener m_camZoomTweener;
	private Vector2 m_lastTouchPos;

	private float m_zoomDiff;
	private bool m_isCamZoom;

	private bool m_isActive;

	protected override void Awake() {
		ZoomOutCam(true);
	}

	private void Update() {
		if(!m_isActive) return;

		if(Input.GetMouseButton(0)) {
			Vector2 mousePos = m_camera.ScreenToWorldPoint(Input.mousePosition);
			mousePos = MonoSingleton<GameManager>.Instance.m_player.Weapon.transform.position;

			// Comparing squared lengths avoids a square root. With the threshold at 10, the camera
			// only retargets once the point has moved at least 10 units (squared distance 100)
			// from the last target.
			if((mousePos - m_lastTouchPos).sqrMagnitude >= m_camUpdateDistThres * m_camUpdateDistThres) {
				// Set camera position to center the MR.Shell in the screen
				Vector2 newPos = mousePos / MonoSingleton<GameManager>.Instance.m_radius * m_cameraOffset;
				
				// The follow point is divided by the GameManager radius and scaled by the offset.
				// For example, point (100, 0) with radius 200 and offset 15 gives camera x 7.5 and
				// y 0; MoveCam keeps the camera's current depth.
				m_cameraPos = m_camera.transform.localPosition;
				m_cameraPos.x = newPos.x;
				m_cameraPos.y = newPos.y;

				MoveCam(m_cameraPos);
				m_lastTouchPos = mousePos;
			}
		}
	}

	private void MoveCam(Vector3 targetPos) {
		targetPos.z = m_camera.transform.localPosition.z;

		if(m_camTweener != null && m_camTweener.IsPlaying()) {
			m_camTweener.Pause();
			m_camTweener.Kill();
		}
		m_camTweener = m_camera.transform.DOLocalMove(targetPos, m_camMoveDuration)
			.SetUpdate(isIndependentUpdate: true)
			.SetEase(Ease.OutQuad);
	}

	public void SetIsActive(bool value) {
		m_isActive = value;

		if(value) {
			CancelSlowMo();
			ZoomInCam();
		}else{
			StartSlowMo();
			ZoomOutCam();
			MoveCam(Vector3.zero);
		}
	}

	public void ShowGameOverCam() {
		m_isActive = false;
		ZoomOutCam();
		MoveCam(Vector3.zero);
	}

	private void StartSlowMo(bool instant = false) {
		if(!instant) {
			if(!m_isSlowMo) {
				if(m_slowMoTweener != null && m_slowMoTweener.IsPlaying()) {
					m_slowMoTweener.Pause();
					m_slowMoTweener.Kill();
				}

				m_slowMoTweener = DOTween.To(()=> Time.timeScale, (x)=> {
						Time.timeScale = x;
					}, m_slowMoTimeScale, m_slowMoEnterDuration)
					.SetUpdate(isIndependentUpdate: true)
					.SetEase(Ease.Linear);
			}
		}else {
			Time.timeScale = m_slowMoTimeScale;
		}

		// The flag is set on every path, including when the tween was skipped because slow motion
		// was already on.
		m_isSlowMo = true;
	}

	private void CancelSlowMo(bool instant = false) {
		if(!instant) {
			if(m_isSlowMo) {
				if(m_slowMoTweener != null && m_slowMoTweener.IsPlaying()) {
					m_slowMoTweener.Pause();
					m_slowMoTweener.Kill();
				}

				m_slowMoTweener = DOTween.To(()=> Time.timeScale, (x)=> {
						Time.timeScale = x;
					}, 1, m_slowMoExitDuration)
					.SetUpdate(isIndependentUpdate: true)
					.SetEase(Ease.Linear);
			}
		}else {
			Time.timeScale = 1;
		}

		m_isSlowMo = false;
	}

	public void ZoomInCam(bool instant = false) {
		if(!instant) {
			if(!m_isCamZoom) {
				if(m_camZoomTweener != null && m_camZoomTweener.IsPlaying()) {
					m_camZoomTweener.Pause();
					m_camZoomTweener.Kill();
				}

				m_isCamZoom = true;
				m_camZoomTweener = DOTween.To(()=> m_camera2d.ZoomFactor, (x)=> {
					m_camera2d.ZoomFactor = x;
				}, CAM_AFTER_ZOOM, m_camZoomDuration).SetUpdate(isIndependentUpdate: true);
			}
		}else{
			// The instant path sets the zoom directly but leaves m_isCamZoom unchanged. After
			// Awake's instant zoom-out, the flag's default of false matches the zoomed-out state.
			m_camera2d.ZoomFactor = CAM_AFTER_ZOOM;
		}
	}

	public void ZoomOutCam(bool instant = false) {
		if(!instant) {
			if(m_isCamZoom) {
				if(m_camZoomTweener != null && m_camZoomTweener.IsPlaying()) {
					m_camZoomTweener.Pause();
					m_camZoomTweener.Kill();
				}

				m_isCamZoom = false;
				m_camZoomTweener = DOTween.To(()=> m_camera2d.ZoomFactor, (x)=> {
					m_camera2d.ZoomFactor = x;
				}, m_camInitialZoom, m_camZoomDuration).SetUpdate(isIndependentUpdate: true);
			}
		}else{
			m_camera2d.ZoomFactor = m_camInitialZoom;
		}
	}

	public void ActivateBlurEffect() {
	}

	public void DeactivateBlurEffect() {
	}

	public override void Reset() {
		// Kills any running pan and snaps the camera to x 0, y 0, then zooms out and starts slow
		// motion. The camera stays inactive until SetIsActive(true) is called.
		if(m_camTweener != null && m_camTweener.IsPlaying()) {
			m_camTweener.Pause();
			m_camTweener.Kill();
		}
		Vector3 localTransform = m_camera.transform.localPosition;
		localTransform.x = 0;
		localTransform.y = 0;
		m_camera.transform.localPosition = localTransform;
		m_isActive = false;
		
		ZoomOutCam();
		StartSlowMo();
		DeactivateBlurEffect();
	}
}
