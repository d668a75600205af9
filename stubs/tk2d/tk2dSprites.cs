// Stand-in for 2D Toolkit's sprites, text mesh, sprite animator and 2D camera: nothing is drawn, each
// value the game sets is kept so a screen can be read back. Sprites and text meshes bring a MeshRenderer
// (the requirement is inherited by each sprite kind).
using UnityEngine;

[RequireComponent(typeof(MeshRenderer))]
public class tk2dBaseSprite : MonoBehaviour
{
	public Color color = Color.white;
	public Vector3 scale = Vector3.one;
	// Flipped means a negative y scale, as the mesh is mirrored through its scale.
	public bool FlipY { get { return scale.y < 0f; } set { if (value != FlipY) scale.y = -scale.y; } }
	public string CurrentSpriteName { get; private set; }
	public void SetSprite(string name) { CurrentSpriteName = name; }
}

public class tk2dSprite : tk2dBaseSprite { }

public class tk2dSlicedSprite : tk2dBaseSprite { public Vector2 dimensions = new Vector2(50f, 50f); }

public class tk2dTiledSprite : tk2dBaseSprite { public Vector2 dimensions = new Vector2(50f, 50f); }

public class tk2dClippedSprite : tk2dBaseSprite { public Rect ClipRect = new Rect(0f, 0f, 1f, 1f); }

[RequireComponent(typeof(MeshRenderer))]
public class tk2dTextMesh : MonoBehaviour
{
	public string text = "";
	public Color color = Color.white;
}

// An animation is only drawn frames, and nothing is drawn here: the game starts and stops it and reads
// nothing back, so these calls change nothing.
public class tk2dSpriteAnimator : MonoBehaviour
{
	public void Play() { }
	public void StopAndResetFrame() { }
}

public class tk2dCamera : MonoBehaviour { public float ZoomFactor = 1f; }
