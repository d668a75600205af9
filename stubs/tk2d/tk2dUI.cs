// Stand-in for 2D Toolkit's UI: buttons (tk2dUIItem), toggle buttons and their group, scroll area, mask and
// UI camera. No touch is read from the screen: the host taps an item with Tap(), which reaches it only when
// it could be touched (active in the hierarchy, its own Collider2D, if any, enabled, and no other live UI
// collider nearer the camera over its position) and raises down, up and click in that order, each as its
// event with the item and as a message to sendMessageTarget.
using System;
using UnityEngine;

public class tk2dUIItem : MonoBehaviour
{
	public GameObject sendMessageTarget;
	public string SendMessageOnDownMethodName = "", SendMessageOnUpMethodName = "", SendMessageOnClickMethodName = "";
	public event Action<tk2dUIItem> OnDownUIItem, OnUpUIItem, OnClickUIItem;

	public bool IsTouchable
	{
		get { Collider2D col = GetComponent<Collider2D>(); return gameObject.activeInHierarchy && (col == null || col.enabled) && !IsCovered(); }
	}

	// The UI camera sees only the UI (the colliders under this item's root); a lower z is nearer to it.
	bool IsCovered()
	{
		Vector3 p = transform.position;
		foreach (RaycastHit2D hit in Physics2D.RaycastAll(p, Vector2.zero))
			if (hit.collider.transform.root == transform.root && hit.collider.transform.position.z < p.z) return true;
		return false;
	}

	public bool Tap()
	{
		if (!IsTouchable) return false;
		Raise(OnDownUIItem, SendMessageOnDownMethodName);
		Raise(OnUpUIItem, SendMessageOnUpMethodName);
		Raise(OnClickUIItem, SendMessageOnClickMethodName);
		return true;
	}

	void Raise(Action<tk2dUIItem> handlers, string method)
	{
		if (handlers != null) handlers(this);
		if (sendMessageTarget != null && !string.IsNullOrEmpty(method))
			sendMessageTarget.SendMessage(method, this);
	}
}

public class tk2dUIToggleButton : MonoBehaviour
{
	public bool IsOn { get; set; }
	internal tk2dUIItem Item { get { return GetComponent<tk2dUIItem>(); } }
}

// One button of ToggleBtns is on: a click on a button's item selects it. Setting SelectedIndex turns on that
// button only and sends SendMessageOnChangeMethodName (with the group) every time, even for the same index.
public class tk2dUIToggleButtonGroup : MonoBehaviour
{
	public GameObject sendMessageTarget;
	public string SendMessageOnChangeMethodName = "";
	tk2dUIToggleButton[] m_toggleBtns = new tk2dUIToggleButton[0];
	tk2dUIItem[] m_hooked = new tk2dUIItem[0];
	int m_selectedIndex;

	public tk2dUIToggleButton[] ToggleBtns { get { return m_toggleBtns; } set { m_toggleBtns = value ?? new tk2dUIToggleButton[0]; Hook(); } }

	public int SelectedIndex
	{
		get { return m_selectedIndex; }
		set
		{
			m_selectedIndex = value;
			for (int i = 0; i < m_toggleBtns.Length; i++) m_toggleBtns[i].IsOn = i == value;
			if (sendMessageTarget != null && !string.IsNullOrEmpty(SendMessageOnChangeMethodName))
				sendMessageTarget.SendMessage(SendMessageOnChangeMethodName, this);
		}
	}

	void OnEnable() { Hook(); }

	// Listens to the click of each button's item once, dropping the items of an earlier button list.
	void Hook()
	{
		foreach (tk2dUIItem item in m_hooked) if (item != null) item.OnClickUIItem -= ButtonClicked;
		m_hooked = Array.ConvertAll(m_toggleBtns, b => b == null ? null : b.Item);
		foreach (tk2dUIItem item in m_hooked) if (item != null) item.OnClickUIItem += ButtonClicked;
	}

	void ButtonClicked(tk2dUIItem item) { SelectedIndex = Array.IndexOf(m_hooked, item); }
}

// Vertical scroll: Value (0 at the top, 1 at the end) puts contentContainer at y = Value * the length the
// content exceeds the visible area by.
public class tk2dUIScrollableArea : MonoBehaviour
{
	public Transform contentContainer;
	float m_value, m_contentLength, m_visibleAreaLength;

	public float Value { get { return m_value; } set { m_value = Math.Clamp(value, 0f, 1f); Place(); } }
	public float ContentLength { get { return m_contentLength; } set { m_contentLength = value; Place(); } }
	public float VisibleAreaLength { get { return m_visibleAreaLength; } set { m_visibleAreaLength = value; Place(); } }

	void Place()
	{
		if (contentContainer == null) return;
		Vector3 pos = contentContainer.localPosition;
		pos.y = m_value * Math.Max(0f, m_contentLength - m_visibleAreaLength);
		contentContainer.localPosition = pos;
	}
}

// Marks the area that clips the scroll content; only its transform is moved by the game.
public class tk2dUIMask : MonoBehaviour { }

// Marks the camera that UI touches go through; taps are routed by tk2dUIItem.Tap().
public class tk2dUICamera : MonoBehaviour { }
