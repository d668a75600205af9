/*
 * Draws lightning bolts from one or more start points to a target using sprites created up front.
 * Awake builds every bolt, glow and spot sprite under m_boltRoot, which is then shown and hidden
 * as a whole. Each redraw builds a jagged path by repeated midpoint displacement and lays one
 * stretched sprite along each segment. When m_isLoop is false, the path is rebuilt every
 * BOLT_DELAY seconds while it is shown. m_loopCount bolts are drawn per start point, each with its
 * own thickness from m_thickScale.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class LightningController : MonoBehaviour {
	public GameObject m_boltPrefab;
	public GameObject m_glowPrefab;
	public GameObject m_spotPrefab;
	public Transform m_boltRoot;
	public bool m_isLoop;
	public List<float> m_thickScale;
	public List<Vector2> m_startPosList;

	public float BOLT_OFFSET = 50f;
	public float BOLT_DELAY = 0.4f;
	public int BOLT_MAX_GENERATION = 4;
	public float BOLT_SCALE_UNIT = 8f; // 1 scale equals to wisp's length
	public float EXTRA_SCALE = 0.15f;

	public int m_loopCount = 1;

	private float m_time = 0f;
	private List<tk2dSlicedSprite> m_glowSpriteList;
	private List<tk2dSprite> m_startSpotList;
	private List<List<tk2dBaseSprite>> m_boltLists;
	private tk2dSprite m_endSpot;
	private Vector2 m_targetPoint;
	private bool m_show;

	// Use this for initialization
	private void Awake () {
		m_show = false;
		m_time = 0f;

		// One sprite is needed per final segment. Each generation doubles the segments, so 4
		// generations need 16. Raising BOLT_MAX_GENERATION after Awake would need more sprites
		// than these lists hold.
		int boltCount = (int) Mathf.Pow (2, BOLT_MAX_GENERATION);
		// One bolt list per start point per loop; UpdateLightningPoints finds each at index i ×
		// m_loopCount + j.
		int listCount = m_loopCount * m_startPosList.Count;
		m_boltLists = new List<List<tk2dBaseSprite>>(listCount);
		for (int i = 0; i < listCount; i++) {
			List<tk2dBaseSprite> boltSprites = GenerateBoltPrefabs(boltCount);
			m_boltLists.Add(boltSprites);
		}

		m_glowSpriteList = new List<tk2dSlicedSprite>(m_startPosList.Count);
		m_startSpotList = new List<tk2dSprite>(m_startPosList.Count);
		for (int i = 0; i < m_startPosList.Count; i++) {
			GameObject glow = Instantiate(m_glowPrefab, Vector3.zero, Quaternion.identity);
			glow.transform.parent = m_boltRoot;
			m_glowSpriteList.Add (glow.GetComponent<tk2dSlicedSprite>());

			GameObject startSpot = Instantiate(m_spotPrefab, Vector3.zero, Quaternion.identity);
			startSpot.transform.parent = m_boltRoot;
			m_startSpotList.Add(startSpot.GetComponent<tk2dSprite>());
		}

		GameObject endSpot = Instantiate(m_spotPrefab, Vector3.zero, Quaternion.identity);
		endSpot.transform.parent = m_boltRoot;
		m_endSpot = endSpot.GetComponent<tk2dSprite>();

		m_boltRoot.gameObject.SetActive(false);
	}
	
	// Update is called once per frame
	private void Update () {
		if (m_show && !m_isLoop) {
			// Counts in units of BOLT_DELAY, and keeps the remainder after each redraw, giving a
			// steady redraw every 0.4 s at the default.
			m_time += Time.deltaTime / BOLT_DELAY;
			
			if (m_time > 1f) {
				UpdateLightningPoints();
				m_time--;
			}
		}
	}

	public void ShowLightning()
	{
		ShowLightning (m_targetPoint);
	}

	/// <summary>
	/// Shows toward the stored target and hides after the given seconds. A HideLightning or another
	/// show in the meantime does not cancel the pending hide.
	/// </summary>
	public void ShowLightning(float hideAfterSec)
	{
		StartCoroutine (ShowLightningCoroutine (hideAfterSec));
	}

	public IEnumerator ShowLightningCoroutine(float hideAfterSec)
	{
		ShowLightning (m_targetPoint);

		yield return new WaitForSeconds (hideAfterSec);

		HideLightning ();
	}

	/// <summary>
	/// The target is set first because both the spot placement and the bolt drawing read
	/// m_targetPoint.
	/// </summary>
	public void ShowLightning(Vector2 target)
	{
		m_show = true;
		SetTarget (target);
		UpdateSpotsPosition ();
		UpdateLightningPoints ();
		m_boltRoot.gameObject.SetActive(true);
	}

	public void SetColorVariation(int variation)
	{
		string lightningSpriteId = "eft_power_light";
		string spotSpriteId = "eft_card_lightling_corner";
		string glowSpriteId = "eft_card_lightling_glow";

		// Any positive variation selects the sprite ids ending in 2; zero or a negative value
		// keeps the base ids.
		if (variation > 0) {
			lightningSpriteId += "2";
			spotSpriteId += "2";
			glowSpriteId += "2";
		}

		for (int i = 0; i < m_boltLists.Count; i++) {
			for (int j = 0; j < m_boltLists[i].Count; j++) {
				tk2dBaseSprite lightning = m_boltLists [i] [j];
				lightning.SetSprite (lightningSpriteId);
			}
		}

		for (int i = 0; i < m_glowSpriteList.Count; i++) {
			tk2dBaseSprite glow = m_glowSpriteList [i];
			glow.SetSprite (glowSpriteId);
		}

		for (int i = 0; i < m_startSpotList.Count; i++) {
			tk2dBaseSprite spot = m_startSpotList [i];
			spot.SetSprite (spotSpriteId);
		}

		m_endSpot.SetSprite (spotSpriteId);
	}

	public void SetIsGlowVisible(bool value)
	{
		for (int i = 0; i < m_glowSpriteList.Count; i++) {
			m_glowSpriteList[i].gameObject.SetActive(value);
		}
	}

	public void SetIsSpotVisible(bool showStartSpot, bool showEndSpot)
	{
		for (int i = 0; i < m_startPosList.Count; i++) {
			m_startSpotList[i].gameObject.SetActive(showStartSpot);
		}

		m_endSpot.gameObject.SetActive (showEndSpot);
	}

	public void SetStartPosition(Vector2 pos)
	{
		// Only the first start point can be moved here; the change shows on the next redraw or
		// ShowLightning.
		m_startPosList [0] = pos;
	}

	public void SetTarget(Vector2 target)
	{
		m_targetPoint = target;
	}

	public void HideLightning()
	{
		m_show = false;
		m_time = 0f;

		m_boltRoot.gameObject.SetActive(false);
	}

	private void UpdateLightningPoints()
	{
		for (int i = 0; i < m_startPosList.Count; i++) {
			for (int j = 0; j < m_loopCount; j++) {
				List <Segment> segmentList = GenerateLightningPoints(m_startPosList[i], m_targetPoint);
				// m_thickScale must hold at least m_loopCount values.
				DrawLightningByPoints(segmentList, m_boltLists[i * m_loopCount + j], m_thickScale[j]); 				
			}
		}
	}

	private void UpdateSpotsPosition()
	{
		for (int i = 0; i < m_startPosList.Count; i++) {
			m_startSpotList[i].transform.position = m_startPosList[i];
		}
		m_endSpot.transform.position = m_targetPoint;
	}

	private List<tk2dBaseSprite> GenerateBoltPrefabs(int count)
	{
		List<tk2dBaseSprite> boltSpriteList = new List<tk2dBaseSprite>(count);

		for (int i = 0; i < count; i++) {
			GameObject bolt = Instantiate(m_boltPrefab, Vector3.zero, Quaternion.identity);
			bolt.transform.parent = m_boltRoot;

			tk2dBaseSprite sprite = bolt.GetComponent<tk2dBaseSprite>();		
			boltSpriteList.Add(sprite);			
		}
		
		return boltSpriteList;
	}

	private List<Segment> GenerateLightningPoints(Vector2 start, Vector2 target)
	{
		List<Segment> generatedSegments = new List<Segment>(32);
		generatedSegments.Add(new Segment(start, target));
		
		for (int i = 0; i < BOLT_MAX_GENERATION; i++) {
			List<Segment> currSegments = new List<Segment>(generatedSegments.Count * 2);
			
			for (int j = 0; j < generatedSegments.Count; j++) {
				Segment segment = generatedSegments[j];
				Vector2 midPoint = new Vector2((segment.start.x + segment.end.x) * 0.5f, (segment.start.y + segment.end.y) * 0.5f);
				// dot compares the midpoint's direction from the world origin with the segment's
				// direction, and both random offsets are scaled by it. A segment running across
				// that radial direction therefore barely bends. With dot 0.5 and BOLT_OFFSET 50,
				// each axis moves by up to 25.
				float dot = Vector2.Dot(midPoint.normalized, (segment.end - segment.start).normalized);	

				// Calculate segments length offset towards left-right
				float offsetDotX = Random.Range(-BOLT_OFFSET, BOLT_OFFSET) * dot;
				
				// Calculate segments length offset towards up-down
				float offsetDotY = Random.Range(-BOLT_OFFSET, BOLT_OFFSET) * dot;
				
				midPoint.x += offsetDotX;
				midPoint.y += offsetDotY;
				currSegments.Add(new Segment(segment.start, midPoint));
				currSegments.Add(new Segment(midPoint, segment.end));
			}
			
			// Each generation replaces the list with twice as many segments: 1, 2, 4, 8, then 16
			// for four generations.
			generatedSegments.Clear();
			generatedSegments.AddRange(currSegments);
		}

		return generatedSegments;
	}

	private void DrawLightningByPoints(List<Segment> segmentList, List<tk2dBaseSprite> objList, float thickness)
	{
		for (int i = 0; i < segmentList.Count; i++) {
			tk2dBaseSprite obj = objList[i];

			// Each sprite is anchored at its segment's start and turned to the segment angle plus
			// the shared sprite rotation offset.
			obj.transform.position = segmentList[i].start;

			Vector2 lengthPerSegment = segmentList[i].end - segmentList[i].start;
			float eulerRotation = Mathf.Atan2 (lengthPerSegment.y, lengthPerSegment.x) * Mathf.Rad2Deg + GameUtils.SPRITE_ROT_OFFSET;
			obj.transform.localEulerAngles = new Vector3(0f, 0f, eulerRotation);
			
			// Length is counted in BOLT_SCALE_UNIT lengths plus EXTRA_SCALE so that neighbouring
			// segments overlap: a 40-unit segment gets a y scale of 40 / 8 + 0.15 = 5.15.
			float yScale = lengthPerSegment.magnitude / BOLT_SCALE_UNIT + EXTRA_SCALE;
			obj.transform.localScale = new Vector3(thickness, yScale, obj.transform.localScale.z);
		}

		for (int i = 0; i < m_startPosList.Count; i++) {
			m_glowSpriteList[i].transform.position = m_startPosList[i];
			Vector2 length = m_targetPoint - m_startPosList[i];
			Vector2 dimensions = m_glowSpriteList[i].dimensions;
			// The glow is stretched over the whole start-to-target span, but never shorter than
			// 100.
			dimensions.y = Mathf.Max(100f, length.magnitude);
			m_glowSpriteList[i].dimensions = dimensions;

			float eulerRotation = Mathf.Atan2 (length.y, length.x) * Mathf.Rad2Deg + GameUtils.SPRITE_ROT_OFFSET;
			m_glowSpriteList[i].transform.localEulerAngles = new Vector3(0f, 0f, eulerRotation);
		}
	}
}
