// Stand-in for the EZ GUI library (Above and Beyond Software): the input types every control shares
// (POINTER_INFO, IUIObject, IUIListObject, EZInputDelegate) and the easing helper EZAnimation.
using UnityEngine;

// What the pointer did to a control this frame, as EZ GUI's UIManager hands it to OnInput.
public struct POINTER_INFO
{
	public enum INPUT_EVENT { NO_CHANGE, PRESS, RELEASE, TAP, MOVE, DRAG, RELEASE_OFF }

	public INPUT_EVENT evt;
	public Vector3 inputDelta;   // movement since the last event (a DRAG's distance)
	public IUIObject targetObj;  // the control the pointer is on
	public bool active;          // the pointer is down
	public Vector3 devicePos;    // screen position

	// how every control's input begins: nothing when it is disabled, else its input delegates run
	public static bool run_delegates(IUIObject control, EZInputDelegate input_delegate, ref POINTER_INFO ptr)
	{
		if (!control.controlIsEnabled)
		{
			return false;
		}
		if (ptr.targetObj == null)
		{
			ptr.targetObj = control;
		}
		if (input_delegate != null)
		{
			input_delegate(ref ptr);
		}
		return true;
	}
}

public delegate void EZInputDelegate(ref POINTER_INFO ptr);

public interface IUIObject
{
	bool controlIsEnabled { get; set; }
	void OnInput(ref POINTER_INFO ptr);
	GameObject gameObject { get; }
}

// An item of a UIScrollList.
public interface IUIListObject : IUIObject
{
	Transform transform { get; }
	void AddInputDelegate(EZInputDelegate del);
	void SetList(UIScrollList list);
}

public static class EZAnimation
{
	// Quadratic ease-in: from start (at time 0) to start + delta (at duration).
	public static float quadraticIn(float time, float start, float delta, float duration)
	{
		time /= duration;
		return delta * time * time + start;
	}
}
