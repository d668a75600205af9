/*
 * Shared button helpers for tk2d items: clickability is switched through the item's 2D collider,
 * and a press plays a click sound and scales the item to 1.22, easing back to 1 on release over
 * 0.14 s, ignoring Time.timeScale through SetUpdate(true).
 */
using UnityEngine;
using DG.Tweening;

public abstract class UIBase : MonoBehaviour {
	public void EnableButton(tk2dUIItem item) {
		Collider2D col = item.GetComponent<Collider2D>();
		col.enabled = true;
	}

	public void DisableButton(tk2dUIItem item) {
		Collider2D col = item.GetComponent<Collider2D>();
		col.enabled = false;
	}

	public void ButtonDown(tk2dUIItem item) {
		MonoSingleton<AudioManager>.Instance.PlaySFX(SFX.BUTTON_CLICK, 1, 1.0f);
		
		item.transform.DOScale(1.22f, 0.14f).SetUpdate(true);
	}

	public void ButtonUp(tk2dUIItem item) {
		item.transform.DOScale(1, 0.14f).SetUpdate(true);
	}
}
