/*
 * Stateless helpers for a circular 2D playfield. They place a transform on a ring, turn it to face
 * a point, convert angles to headings, map power-ups to weapons and pick the nearest or farthest
 * living enemy. The coroutine helper waits on unscaled real time.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Random = UnityEngine.Random;
using Object = UnityEngine.Object;

public static class CoroutineUtil
{
   /// <summary>
   /// It polls once per frame, so Time.timeScale has no effect and the wait still ends while
   /// paused. A time of zero or less ends without yielding.
   /// </summary>
   public static IEnumerator WaitForRealSeconds( float time )
    {
        float start = Time.realtimeSinceStartup;
        while (Time.realtimeSinceStartup < start + time)
        {
            yield return null;
        }
    }
}

public static class GameUtils
{
	/// <summary>
	/// UpdateRotation adds this to the atan2 angle. With -90, the local up axis points at the
	/// target.
	/// </summary>
	public static float SPRITE_ROT_OFFSET = -90f;

	public static int GetRandomCircleDegree()
	{
		// Integer Range excludes the upper bound, so results run from 0 to 359.
		return Random.Range( 0, 360 );
	}

	/// <summary>
	/// Only absolute angles from 180 up to, but not including, 270 fold. For example, -200 becomes
	/// 200, then 160, while 300 stays 300.
	/// </summary>
	public static float CalculateHalfCircleUnit( float rotation )
	{
		rotation = Mathf.Abs( rotation );
		if( 180f <= rotation && rotation < 270f ) return 360f - rotation;
		return rotation;
	}

	public static void PlaceObject( Transform trans, float deg, float radius )
	{
		Vector2 pos = Vector2.zero;

		// Sine on x and cosine on y measure the angle clockwise from up. At radius 5, deg 0 gives
		// (0, 5) and deg 90 gives (5, 0).
		pos.x = Mathf.Sin( Mathf.Deg2Rad * deg ) * radius;
		pos.y = Mathf.Cos( Mathf.Deg2Rad * deg ) * radius;

		// The rotation step aims at world origin from world position, so the object faces the
		// ring's centre only when that centre is at world origin.
		trans.localPosition = pos;

		// make it facing center
		UpdateRotation( trans );
	}

	public static void UpdateRotation( Transform trans )
	{
		UpdateRotation( trans, Vector2.zero );
	}

	public static void UpdateRotation( Transform trans, Vector2 target )
	{
		Vector3 rot = Vector3.zero;

		Vector2 diff = target - (Vector2)trans.position;
		float angle = Mathf.Atan2( diff.y, diff.x );

		// For example, a target straight above gives atan2 90°, and adding -90 gives z 0.
		rot.z = angle * Mathf.Rad2Deg + SPRITE_ROT_OFFSET;
		trans.localEulerAngles = rot;
	}

	/// <summary>
	/// Here 0° points along +x and angles grow counter-clockwise, unlike PlaceObject, so 90 gives
	/// (0, 1).
	/// </summary>
	public static Vector2 CalculateHeading( float deg )
	{
		Vector2 heading = Vector2.zero;
		heading.x = Mathf.Cos( deg * Mathf.Deg2Rad );
		heading.y = Mathf.Sin( deg * Mathf.Deg2Rad );

		return heading;
	}

	/// <summary>
	/// Any type not listed logs a warning and falls back to the basic weapon.
	/// </summary>
	public static WEAPON_TYPE GetWeaponType( POWER_UP_TYPE type )
	{
		switch( type )
		{
		case POWER_UP_TYPE.LIGHTNING: return WEAPON_TYPE.LIGHTNING;
		case POWER_UP_TYPE.MACHINE_GUN: return WEAPON_TYPE.MACHINE_GUN;
		case POWER_UP_TYPE.MIRROR_IMAGE: return WEAPON_TYPE.MIRROR_IMAGE;
		case POWER_UP_TYPE.SHOCKWAVE: return WEAPON_TYPE.SHOCKWAVE;
		case POWER_UP_TYPE.SHOTGUN: return WEAPON_TYPE.SHOTGUN;
		case POWER_UP_TYPE.CHAIN_LIGHTNING: return WEAPON_TYPE.CHAIN_LIGHTNING;
		case POWER_UP_TYPE.CHASER: return WEAPON_TYPE.CHASER;
		case POWER_UP_TYPE.LASER: return WEAPON_TYPE.LASER;
		default: 
			Debug.LogWarning( type + " is not a Weapon!" );
			return WEAPON_TYPE.BASIC_WEAPON;
		}
	}
	

	public static Enemy GetNearestEnemy( Vector3 from, List<Enemy> list, List<Enemy> filterList )
	{
		return GetEnemyByDistance( from, list, filterList, true );
	}

	public static Enemy GetFarthestEnemy( Vector3 from, List<Enemy> list, List<Enemy> filterList )
	{
		return GetEnemyByDistance( from, list, filterList, false );
	}

	/// <summary>
	/// One pass finds both extremes by squared localPosition distance. Dead or filtered enemies are
	/// skipped, while inactive ones only warn. Strict comparisons keep the earlier entry on a tie,
	/// and null is returned if none qualify.
	/// </summary>
	static Enemy GetEnemyByDistance( Vector3 from, List<Enemy> list, List<Enemy> filterList, bool isNearest )
	{
		Enemy min = null;
		Enemy max = null;
		float minLength = float.MaxValue;
		float maxLength = float.MinValue;

		for( int i=0; i<list.Count; i++ )
		{
			if( !list[i].gameObject.activeSelf )
			{
				Debug.LogWarning( list[i].name + " - Why is this NOT ACTIVE?! Clone: " + list[i].IsClone + " DIE: " + list[i].IsDied );
			}

			if( !list[i].IsDied && filterList.IndexOf( list[i] ) < 0 )
			{
				float length = ( list[i].transform.localPosition - from ).sqrMagnitude;
				if( length < minLength )
				{
					minLength = length;
					min = list[i];
				}

				if( length > maxLength )
				{
					maxLength = length;
					max = list[i];
				}
			}
		}

		if( isNearest ) return min;
		return max;
	}
}
