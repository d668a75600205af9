/*
 * Static helpers that turn game values into UI text and colors, and adjust opacity, clip size and
 * scale on tk2d sprites, text meshes and sprite renderers.
 */
using UnityEngine;

// This is a collection of utility methods for UI
public static class UIUtils
{
	// Get tier label
	public static string GetTierLabel(int tier)
	{
		// Any tier other than 2 or 3, including 0 or 4, yields I.
		string tierLabel = "I";
		if(tier == 2)
			tierLabel = "II";
		else if(tier == 3)
			tierLabel = "III";

		return tierLabel;
	}

	// Get best score label
	public static string GetBestScoreLabel(int score)
	{
		// For example, 42 gives BEST: 42.
		return "BEST: "+score.ToString();
	}

	// Check if string is alphanumeric
	public static bool IsAlphanumeric(string text)
	{
		// The star quantifier lets an empty string match, only ASCII letters and digits pass, and
		// a null text throws.
		System.Text.RegularExpressions.Regex r = new System.Text.RegularExpressions.Regex("^[a-zA-Z0-9]*$");
		return r.IsMatch(text);
	}

	// Get weapon color
	public static Color GetWeaponColor(WEAPON_TYPE type)
	{
		// Types without a case stay white; SHOCKWAVE and LASER share one color, as do BASIC_WEAPON
		// and MIRROR_IMAGE.
		Color color = Color.white;

		switch(type)
		{
		case WEAPON_TYPE.BASIC_WEAPON:
		case WEAPON_TYPE.MIRROR_IMAGE:
			color.r = 1.0f;
			color.g = 0.39f;
			color.b = 0.89f;
			break;

		case WEAPON_TYPE.CHAIN_LIGHTNING:
			color.r = 0.62f;
			color.g = 0.89f;
			color.b = 1.0f;
			break;

		case WEAPON_TYPE.CHASER:
			color.r = 0.65f;
			color.g = 0.62f;
			color.b = 1.0f;
			break;

		case WEAPON_TYPE.MACHINE_GUN:
			color.r = 0.89f;
			color.g = 0.95f;
			color.b = 0.95f;
			break;

		case WEAPON_TYPE.SHOCKWAVE:
			color.r = 1.0f;
			color.g = 0.9f;
			color.b = 0.62f;
			break;

		case WEAPON_TYPE.SHOTGUN:
			color.r = 0.66f;
			color.g = 1.0f;
			color.b = 0.62f;
			break;

		case WEAPON_TYPE.LASER:
			color.r = 1.0f;
			color.g = 0.9f;
			color.b = 0.62f;
			break;

		case WEAPON_TYPE.LIGHTNING:
			color.r = 1.0f;
			color.g = 0.12f;
			color.b = 0.12f;
			break;
		}

		return color;
	}

	public static void SetOpacity(tk2dBaseSprite sprite, float value, bool includeChildren=false)
	{
		// With includeChildren true, GetComponentsInChildren also returns this sprite, so the root
		// is changed along with every child.
		if(includeChildren == false)
		{
			// Color is a struct, so it is copied, changed and assigned back.
			Color color = sprite.color;
			color.a = value;
			sprite.color = color;
		}
		else
		{
			tk2dBaseSprite[] childrenList = sprite.GetComponentsInChildren<tk2dBaseSprite>();
			for(int i=0; i<childrenList.Length; ++i)
			{
				Color color = childrenList[i].color;
				color.a = value;
				childrenList[i].color = color;
			}
		}
	}

	public static void SetOpacity(tk2dTextMesh text, float value)
	{
		// Same copy, change and assign step for a text mesh.
		Color color = text.color;
		color.a = value;
		text.color = color;
	}

	public static void SetOpacity(SpriteRenderer renderer, float value)
	{
		Color color = renderer.color;
		color.a = value;
		renderer.color = color;
	}

	public static void SetClipRect(tk2dClippedSprite sprite, float x, float y)
	{
		// Only width and height change; the rect's x and y origin stays.
		Rect rect = sprite.ClipRect;
		rect.width = x;
		rect.height = y;
		sprite.ClipRect = rect;
	}

	public static void SetClipRectX(tk2dClippedSprite sprite, float x)
	{
		Rect rect = sprite.ClipRect;
		rect.width = x;
		sprite.ClipRect = rect;
	}

	public static void SetClipRectY(tk2dClippedSprite sprite, float y)
	{
		Rect rect = sprite.ClipRect;
		rect.height = y;
		sprite.ClipRect = rect;
	}

	public static void SetScale(tk2dBaseSprite sprite, float scale)
	{
		// Sets all three axes, so z is scaled too.
		Vector3 scaleVector = new Vector3(scale, scale, scale);
		sprite.scale = scaleVector;
	}
}
