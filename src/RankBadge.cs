/*
 * Shows a rank sprite named from a two-digit number: index 0 gives rank_01, and indices 19 and
 * above give rank_20.
 */
using UnityEngine;


public class RankBadge : MonoBehaviour
{
	const int MAX_DESIGN = 20;

	tk2dBaseSprite m_sprite;

	void Awake()
	{
		m_sprite = GetComponent<tk2dBaseSprite>();
	}

	public tk2dBaseSprite Sprite
	{
		get{ return m_sprite; }
	}

	public void SetRank( int index )
	{
		index++;
		if( index > MAX_DESIGN ) index = MAX_DESIGN;

		m_sprite.SetSprite( "rank_" + index.ToString( "00" ) );
	}
}
