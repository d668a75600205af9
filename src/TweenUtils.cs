/*
 * Wraps DOTween to build linear tweens for fading, scaling, spinning and flashing tk2d sprites,
 * text meshes, sprite renderers and transforms. Each method returns the tween so callers can chain
 * or kill it. Targets are computed when the method is called, so each tween drives the live value
 * from its current state toward a snapshot taken at that moment.
 */
using UnityEngine;
using DG.Tweening;

public static class TweenUtils
{
	public static Tweener FadeOut(tk2dBaseSprite sprite, float duration, bool resetColor=false)
	{
		// resetColor first forces alpha to 1, so the fade always starts fully visible.
		if(resetColor)
			UIUtils.SetOpacity(sprite, 1.0f);

		// Only alpha differs in the target, so RGB holds unless something else changes it during
		// the tween.
		Color targetColor = sprite.color;
		targetColor.a = 0.0f;
		return DOTween.To(() => sprite.color, x => sprite.color = x, targetColor, duration).SetEase(Ease.Linear);
	}

	public static Tweener FadeOut(tk2dTextMesh text, float duration, bool resetColor=false)
	{
		// Same as the sprite version, applied to a text mesh color.
		if(resetColor)
			UIUtils.SetOpacity(text, 1.0f);

		Color targetColor = text.color;
		targetColor.a = 0.0f;
		return DOTween.To(() => text.color, x => text.color = x, targetColor, duration).SetEase(Ease.Linear);
	}

	public static Tweener FadeIn(tk2dBaseSprite sprite, float duration, bool resetColor=false)
	{
		// resetColor starts the fade from alpha 0 instead of the current alpha.
		if(resetColor)
			UIUtils.SetOpacity(sprite, 0.0f);

		Color targetColor = sprite.color;
		targetColor.a = 1.0f;
		return DOTween.To(() => sprite.color, x => sprite.color = x, targetColor, duration).SetEase(Ease.Linear);
	}

	public static Tweener FadeIn(tk2dTextMesh text, float duration, bool resetColor=false)
	{
		if(resetColor)
			UIUtils.SetOpacity(text, 0.0f);

		Color targetColor = text.color;
		targetColor.a = 1.0f;
		return DOTween.To(() => text.color, x => text.color = x, targetColor, duration).SetEase(Ease.Linear);
	}

	/// <summary>
	/// Sprite renderer form of FadeIn, reaching alpha 1 over duration.
	/// </summary>
	public static Tweener FadeIn(SpriteRenderer renderer, float duration, bool resetColor=false)
	{
		if(resetColor)
			UIUtils.SetOpacity(renderer, 0.0f);

		Color targetColor = renderer.color;
		targetColor.a = 1.0f;
		return DOTween.To(() => renderer.color, x => renderer.color = x, targetColor, duration).SetEase(Ease.Linear);
	}

	/// <summary>
	/// Unlike FadeIn and FadeOut, the start alpha is left as is; for example, fading from 0.3 to
	/// 0.8 rises linearly over duration.
	/// </summary>
	public static Tweener FadeTo(tk2dBaseSprite sprite, float duration, float opacity)
	{
		Color targetColor = sprite.color;
		targetColor.a = opacity;
		return DOTween.To(() => sprite.color, x => sprite.color = x, targetColor, duration).SetEase(Ease.Linear);
	}

	public static Tweener ScaleTo(tk2dBaseSprite sprite, float targetScale, float duration, bool scaleTransform=false)
	{
		// The target is uniform, including z; scaleTransform picks the transform's localScale
		// instead of the tk2d sprite scale.
		Vector3 vecTargetScale = new Vector3(targetScale, targetScale, targetScale);
		if(scaleTransform == false)
		{
			return DOTween.To(()=>sprite.scale, x=>sprite.scale=x, vecTargetScale, duration).SetEase(Ease.Linear);
		}
		else
		{
			return DOTween.To(()=>sprite.transform.localScale, x=>sprite.transform.localScale=x, vecTargetScale, duration).SetEase(Ease.Linear);
		}
	}

	public static Tweener ScaleTransformTo(Transform trans, float targetScale, float duration)
	{
		Vector3 vecTargetScale = new Vector3(targetScale, targetScale, targetScale);
		// Tweens any transform to a uniform local scale.
		return DOTween.To(()=>trans.localScale, x=>trans.localScale=x, vecTargetScale, duration).SetEase(Ease.Linear);
	}

	public static Tweener ScaleXTo(tk2dBaseSprite sprite, float targetScale, float duration, bool scaleTransform=false)
	{
		if(scaleTransform == false)
		{
			// Only x changes; y and z stay as they were read here.
			Vector3 vecTargetScale = sprite.scale;
			vecTargetScale.x = targetScale;
			return DOTween.To(()=>sprite.scale, x=>sprite.scale=x, vecTargetScale, duration).SetEase(Ease.Linear);
		}
		else
		{
			Vector3 vecTargetScale = sprite.transform.localScale;
			vecTargetScale.x = targetScale;
			return DOTween.To(()=>sprite.transform.localScale, x=>sprite.transform.localScale=x, vecTargetScale, duration).SetEase(Ease.Linear);
		}
	}

	public static Tweener ScaleYTo(tk2dBaseSprite sprite, float targetScale, float duration, bool scaleTransform=false)
	{
		if(scaleTransform == false)
		{
			// Only y changes; x and z stay as they were read here.
			Vector3 vecTargetScale = sprite.scale;
			vecTargetScale.y = targetScale;
			return DOTween.To(()=>sprite.scale, x=>sprite.scale=x, vecTargetScale, duration).SetEase(Ease.Linear);
		}
		else
		{
			Vector3 vecTargetScale = sprite.transform.localScale;
			vecTargetScale.y = targetScale;
			return DOTween.To(()=>sprite.transform.localScale, x=>sprite.transform.localScale=x, vecTargetScale, duration).SetEase(Ease.Linear);
		}
	}

	public static Tweener RotateInfinite(Transform trans, float rotDegree)
	{
		// SetRelative with Incremental looping adds rotDegree every second, forever; for example,
		// 90 gives a quarter turn per second.
		return trans.DOLocalRotate(new Vector3(0, 0, rotDegree), 1.0f).SetEase(Ease.Linear).SetLoops(-1, LoopType.Incremental).SetRelative();
	}

	public static Sequence Flash(tk2dBaseSprite sprite, float duration=0.12f)
	{
		// Fades out and then in, looping yoyo forever; the default 0.12 s makes each pass 0.24 s
		// until the caller kills it.
		Sequence seq = DOTween.Sequence().SetLoops(-1, LoopType.Yoyo);
		seq.Append(FadeOut(sprite, duration));
		seq.Append(FadeIn(sprite, duration));
		return seq;
	}

	public static Sequence Flash(tk2dTextMesh text, float duration=0.12f)
	{
		// Text mesh form of the same endless flash.
		Sequence seq = DOTween.Sequence().SetLoops(-1, LoopType.Yoyo);
		seq.Append(FadeOut(text, duration));
		seq.Append(FadeIn(text, duration));
		return seq;
	}
}
