/*
 * Spins a sprite endlessly while shown. The tween is built on first enable, restarted on each
 * enable and paused on disable.
 */
using UnityEngine;

using DG.Tweening;

public class NewHighscoreUI : MonoBehaviour
{
	public tk2dBaseSprite m_rotateSprite;

	public float m_rotateSpeed = -10f;

	Tweener m_tweener;

	void OnEnable()
	{
		if( m_tweener == null ) m_tweener = TweenUtils.RotateInfinite( m_rotateSprite.transform, m_rotateSpeed ).SetUpdate( true );
		m_tweener.Restart( true );
	}

	void OnDisable()
	{
		m_tweener.Pause();
	}
}
