using UnityEngine;

/// <summary>
/// The shield round a meteor: Enemy makes it from m_shieldPrefab as a child at its centre. While up,
/// a reflectable bullet that touches it is sent back the way it came.
/// </summary>
public class Shield : MonoBehaviour {
	public void InitShield(Enemy enemy)
	{
		transform.position = enemy.transform.position;
		gameObject.SetActive(true);
		SetUp(true);
	}

	// A dropped shield no longer shows or turns shots back, but its meteor keeps its place in the
	// spawner's shield count until it is removed.
	public void Disable()
	{
		SetUp(false);
	}

	void SetUp(bool up)
	{
		GetComponent<Renderer>().enabled = up;
		GetComponent<Collider2D>().enabled = up;
	}

	// Trigger messages reach only an enabled collider, i.e. a shield that is up.
	private void OnTriggerEnter2D(Collider2D coll)
	{
		if (!coll.gameObject.CompareTag("Bullet")) return;
		BulletBase bullet = coll.gameObject.GetComponent<BulletBase>();
		if (bullet == null || !bullet.IsReflectable) return;
		// Only a bullet heading in is turned; one already on its way out passes.
		Vector2 velocity = bullet.Velocity;
		if (Vector2.Dot(velocity, transform.position - coll.transform.position) <= 0f) return;
		// A chaser would steer straight back at its target, so it loses it.
		BulletChaser chaser = bullet as BulletChaser;
		if (chaser != null) chaser.SetChaserTarget(null);
		bullet.SetDirection(-velocity.normalized);
	}

	/// <summary>
	/// Given from InitShield until Enemy.Deactivate or DeactivateShield switches the object off; a
	/// dropped shield still counts.
	/// </summary>
	public bool IsActivated
	{
		get { return gameObject.activeSelf; }
	}
}
