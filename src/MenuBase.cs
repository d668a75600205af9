/*
 * Base for every menu: subclasses supply showing, hiding and Back handling, and may extend Init,
 * calling base.Init first as the menus here do.
 */
using UnityEngine;

// Parent class for all menus
public abstract class MenuBase : UIBase
{
    public virtual void Init()
    {

    }

    public abstract void AndroidBackButtonClicked();

    public abstract void ShowMenu(float duration);
    public abstract void HideMenu(float duration);

    #region Helper function
    /// <summary>
    /// Fades every tk2d sprite and text mesh on the object and its children over duration on
    /// unscaled time; inactive objects are skipped by GetComponentsInChildren.
    /// </summary>
    protected void FadeInUI(GameObject sprite, float duration)
    {
        tk2dBaseSprite[] childrenSprites = sprite.GetComponentsInChildren<tk2dBaseSprite>();
        for (int i = 0; i < childrenSprites.Length; i++)
        {
            TweenUtils.FadeIn(childrenSprites[i], duration).SetUpdate(true);
        }

        tk2dTextMesh[] childrenTextMesh = sprite.GetComponentsInChildren<tk2dTextMesh>();
        for (int i = 0; i < childrenTextMesh.Length; i++)
        {
            TweenUtils.FadeIn(childrenTextMesh[i], duration).SetUpdate(true);
        }
    }

    /// <summary>
    /// Same traversal as FadeInUI, with fade-out tweens.
    /// </summary>
    protected void FadeOutUI(GameObject sprite, float duration)
    {
        tk2dBaseSprite[] childrenSprites = sprite.GetComponentsInChildren<tk2dBaseSprite>();
        for (int i = 0; i < childrenSprites.Length; i++)
        {
            TweenUtils.FadeOut(childrenSprites[i], duration).SetUpdate(true);
        }

        tk2dTextMesh[] childrenTextMesh = sprite.GetComponentsInChildren<tk2dTextMesh>();
        for (int i = 0; i < childrenTextMesh.Length; i++)
        {
            TweenUtils.FadeOut(childrenTextMesh[i], duration).SetUpdate(true);
        }
    }
    #endregion
}
