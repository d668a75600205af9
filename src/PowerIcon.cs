using UnityEngine;


public class PowerIcon : MonoBehaviour
{
	public tk2dSprite m_sprite;
	public tk2dTextMesh m_levelLabel;

	POWER_UP_TYPE m_type;
	int m_tier;

	Collider2D m_collider;

	void Awake()
	{
		m_collider = GetComponent<Collider2D>();
	}

	/// <summary>
	/// A tier of 0 or less shows the empty rank sprite and turns off the collider so the icon
	/// cannot be tapped.
	/// </summary>
	public void SetPowerIcon( POWER_UP_TYPE type, int tier )
	{
		m_type = type;
		m_tier = tier;

		if( tier > 0 )
		{
			m_sprite.SetSprite( PowerUp.GetPowerUpIconName( type ) );

			m_levelLabel.gameObject.SetActive( true );
			m_levelLabel.text = UIUtils.GetTierLabel( tier );

			m_collider.enabled = true;
		}
		// not having one.. draw invisible
		else
		{
			m_sprite.SetSprite( "rank_00" );

			m_levelLabel.gameObject.SetActive( false );

			m_collider.enabled = false;
		}
	}

	public POWER_UP_TYPE PowerType
	{
		get{ return m_type; }
	}

	public int PowerTier
	{
		get{ return m_tier; }
	}
}
