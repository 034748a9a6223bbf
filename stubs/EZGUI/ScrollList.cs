// Stand-in for the EZ GUI library (Above and Beyond Software): the scroll list (UIScrollList) and its item
// container (UIListItemContainer). The list lays its items out along its axis, itemSpacing apart, and keeps
// a scroll position from 0 (first item) to 1 (last item); a DRAG moves it by the drag over the content extents.
using System.Collections.Generic;
using UnityEngine;

public class UIScrollList : MonoBehaviour, IUIObject
{
	public enum ORIENTATION { HORIZONTAL, VERTICAL }

	public ORIENTATION orientation = ORIENTATION.HORIZONTAL;
	public float itemSpacing = 1f;                      // distance between items along the axis
	public GameObject[] sceneItems = new GameObject[0]; // items placed in the scene, added first
	[SerializeField] protected bool m_controlIsEnabled = true;

	private List<IUIListObject> m_items;
	private float m_scroll_position;
	private IUIListObject m_selected;
	[System.NonSerialized] protected EZInputDelegate inputDelegate;

	public bool controlIsEnabled
	{
		get { return m_controlIsEnabled; }
		set { m_controlIsEnabled = value; }
	}

	private List<IUIListObject> Items
	{
		get
		{
			if (m_items == null)
			{
				m_items = new List<IUIListObject>();
				foreach (GameObject item in sceneItems)
				{
					AddItem(item);
				}
			}
			return m_items;
		}
	}

	public int Count { get { return Items.Count; } }

	// the length of the content along the axis: first item to last
	public float ContentExtents { get { return Mathf.Max(0, Count - 1) * itemSpacing; } }

	public float ScrollPosition
	{
		get { return m_scroll_position; }
		set { m_scroll_position = Mathf.Clamp01(value); }
	}

	public IUIListObject SelectedItem
	{
		get { return m_selected; }
		set { m_selected = value; }
	}

	public void ScrollListTo(float pos) { ScrollPosition = pos; }

	public void AddItem(GameObject item)
	{
		IUIListObject list_object = null;
		foreach (MonoBehaviour b in item.GetComponents<MonoBehaviour>())
		{
			list_object = b as IUIListObject;
			if (list_object != null) break;
		}
		if (list_object == null)
		{
			Debug.LogError("UIScrollList " + name + ": " + item.name + " is not a list item");
			return;
		}
		AddItem(list_object);
	}

	public void AddItem(IUIListObject item)
	{
		int index = Items.Count;
		Items.Add(item);
		item.transform.parent = transform;
		item.transform.localPosition = orientation == ORIENTATION.HORIZONTAL
			? new Vector3(index * itemSpacing, 0, 0)
			: new Vector3(0, -index * itemSpacing, 0);
		item.SetList(this);
	}

	public IUIListObject GetItem(int index)
	{
		return index >= 0 && index < Items.Count ? Items[index] : null;
	}

	public void AddInputDelegate(EZInputDelegate del) { inputDelegate += del; }

	public void OnInput(ref POINTER_INFO ptr)
	{
		if (!POINTER_INFO.run_delegates(this, inputDelegate, ref ptr))
		{
			return;
		}
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.DRAG && ContentExtents > 0)
		{
			// content follows the pointer: dragging left (or up) brings later items in
			float along = orientation == ORIENTATION.HORIZONTAL ? -ptr.inputDelta.x : ptr.inputDelta.y;
			ScrollPosition += along / ContentExtents;
		}
		UIPanelBase panel = UIPanelBase.PanelOf(transform);
		if (panel)
		{
			panel.OnInput(ref ptr);
		}
	}

	public void OnInput(POINTER_INFO ptr) { OnInput(ref ptr); }
}

// A list item made of the objects put under it; its drags scroll its list.
public class UIListItemContainer : MonoBehaviour, IUIListObject
{
	[SerializeField] protected bool m_controlIsEnabled = true;
	[System.NonSerialized] protected UIScrollList list;
	[System.NonSerialized] protected EZInputDelegate inputDelegate;

	public bool controlIsEnabled
	{
		get { return m_controlIsEnabled; }
		set { m_controlIsEnabled = value; }
	}

	public void MakeChild(GameObject go) { go.transform.parent = transform; }

	public void SetList(UIScrollList list) { this.list = list; }

	public UIScrollList GetScrollList() { return list; }

	// EZ GUI fits the item's collider around its children; nothing here is hit-tested by shape
	public void UpdateCollider() { }

	public void AddInputDelegate(EZInputDelegate del) { inputDelegate += del; }

	public void OnInput(ref POINTER_INFO ptr)
	{
		if (!POINTER_INFO.run_delegates(this, inputDelegate, ref ptr))
		{
			return;
		}
		if (list && ptr.evt == POINTER_INFO.INPUT_EVENT.DRAG)
		{
			list.OnInput(ref ptr);
		}
		else
		{
			UIPanelBase panel = UIPanelBase.PanelOf(transform);
			if (panel)
			{
				panel.OnInput(ref ptr);
			}
		}
	}

	public void OnInput(POINTER_INFO ptr) { OnInput(ref ptr); }
}
