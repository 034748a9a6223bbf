// Stand-in for the EZ GUI library (Above and Beyond Software): panels (UIPanelBase, UIPanel) and the
// UIPanelManager that shows one of its child panels at a time. Transitions are immediate: bringing a panel
// in activates its object and all below it, dismissing deactivates them.
using System.Collections.Generic;
using UnityEngine;

public class UIPanelBase : MonoBehaviour
{
	[System.NonSerialized] protected EZInputDelegate inputDelegate;

	public virtual void StartTransition(UIPanelManager.SHOW_MODE mode)
	{
		bool bring_in = mode == UIPanelManager.SHOW_MODE.BringInForward || mode == UIPanelManager.SHOW_MODE.BringInBack;
		gameObject.SetActiveRecursively(bring_in);
	}

	// delegates that hear the input of every control in the panel
	public void AddInputDelegate(EZInputDelegate del) { inputDelegate += del; }
	public void RemoveInputDelegate(EZInputDelegate del) { inputDelegate -= del; }

	public void OnInput(ref POINTER_INFO ptr)
	{
		if (inputDelegate != null)
		{
			inputDelegate(ref ptr);
		}
	}

	// the panel a control sits in: the nearest panel above it
	public static UIPanelBase PanelOf(Transform control)
	{
		for (Transform t = control.parent; t; t = t.parent)
		{
			UIPanelBase panel = t.GetComponent<UIPanelBase>();
			if (panel)
			{
				return panel;
			}
		}
		return null;
	}
}

public class UIPanel : UIPanelBase
{
}

public class UIPanelManager : MonoBehaviour
{
	public enum MENU_DIRECTION { Auto, Forwards, Backwards }
	public enum SHOW_MODE { BringInForward, BringInBack, DismissForward, DismissBack }

	public UIPanelBase initialPanel;                     // shown at start
	public bool deactivateAllButInitialAtStart = true;   // at start, hide every other panel not already brought in

	protected UIPanelBase curPanel;
	private readonly List<UIPanelBase> m_history = new List<UIPanelBase>(); // panels brought in, oldest first

	public UIPanelBase CurrentPanel { get { return curPanel; } }

	protected void Start()
	{
		foreach (UIPanelBase panel in Panels())
		{
			if (deactivateAllButInitialAtStart && panel != initialPanel && panel != curPanel)
			{
				panel.gameObject.SetActiveRecursively(false);
			}
		}
		if (initialPanel && !curPanel)
		{
			Show(initialPanel, MENU_DIRECTION.Forwards);
		}
	}

	// the panels under this manager, in child order (inactive ones too); not those under another manager or inside a panel
	public List<UIPanelBase> Panels()
	{
		List<UIPanelBase> panels = new List<UIPanelBase>();
		Collect(transform, panels);
		return panels;
	}

	private static void Collect(Transform parent, List<UIPanelBase> panels)
	{
		foreach (Transform child in parent)
		{
			UIPanelBase panel = child.GetComponent<UIPanelBase>();
			if (panel)
			{
				panels.Add(panel);
			}
			else if (!child.GetComponent<UIPanelManager>())
			{
				Collect(child, panels);
			}
		}
	}

	public UIPanelBase GetPanel(string panel_name)
	{
		foreach (UIPanelBase panel in Panels())
		{
			if (panel.name == panel_name)
			{
				return panel;
			}
		}
		return null;
	}

	public void BringIn(string panel_name) { BringIn(panel_name, MENU_DIRECTION.Auto); }

	public void BringIn(string panel_name, MENU_DIRECTION dir)
	{
		UIPanelBase panel = GetPanel(panel_name);
		if (!panel)
		{
			Debug.LogError("UIPanelManager " + name + ": no panel named \"" + panel_name + "\"");
			return;
		}
		BringIn(panel, dir);
	}

	public void BringIn(UIPanelBase panel) { BringIn(panel, MENU_DIRECTION.Auto); }

	public virtual void BringIn(UIPanelBase panel, MENU_DIRECTION dir) { Show(panel, dir); }

	public void Dismiss() { Dismiss(MENU_DIRECTION.Auto); }

	public virtual void Dismiss(MENU_DIRECTION dir) { Hide(dir); }

	public void DismissImmediate() { Hide(MENU_DIRECTION.Auto); }

	// brings in the panel after the current one (child order); false when there is none
	public virtual bool MoveForward()
	{
		List<UIPanelBase> panels = Panels();
		int next = curPanel ? panels.IndexOf(curPanel) + 1 : 0;
		if (next >= panels.Count)
		{
			return false;
		}
		Show(panels[next], MENU_DIRECTION.Forwards);
		return true;
	}

	// brings back the panel shown before the current one; false when there is none
	public virtual bool MoveBack()
	{
		if (m_history.Count < 2)
		{
			return false;
		}
		Show(m_history[m_history.Count - 2], MENU_DIRECTION.Backwards);
		return true;
	}

	private void Show(UIPanelBase panel, MENU_DIRECTION dir)
	{
		if (!panel)
		{
			return;
		}
		int seen = m_history.IndexOf(panel);
		if (dir == MENU_DIRECTION.Auto)
		{
			dir = seen >= 0 ? MENU_DIRECTION.Backwards : MENU_DIRECTION.Forwards;
		}
		if (seen >= 0)
		{
			m_history.RemoveRange(seen, m_history.Count - seen);
		}
		m_history.Add(panel);
		if (curPanel && curPanel != panel)
		{
			curPanel.StartTransition(dir == MENU_DIRECTION.Backwards ? SHOW_MODE.DismissBack : SHOW_MODE.DismissForward);
		}
		curPanel = panel;
		panel.StartTransition(dir == MENU_DIRECTION.Backwards ? SHOW_MODE.BringInBack : SHOW_MODE.BringInForward);
	}

	private void Hide(MENU_DIRECTION dir)
	{
		if (curPanel)
		{
			curPanel.StartTransition(dir == MENU_DIRECTION.Backwards ? SHOW_MODE.DismissBack : SHOW_MODE.DismissForward);
		}
		curPanel = null;
		m_history.Clear();
	}

	public static void SetLayerRecursively(GameObject go, int layer)
	{
		go.layer = layer;
		foreach (Transform child in go.transform)
		{
			SetLayerRecursively(child.gameObject, layer);
		}
	}
}
