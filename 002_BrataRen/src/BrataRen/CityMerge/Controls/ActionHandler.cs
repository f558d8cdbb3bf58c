/*
 * Turns raw key, touch and axis input into action start and end events for registered receivers.
 * Each frame Update runs the Validator and keeps the previous frame's result, then dispatches
 * according to the change and the Repeats setting. Static Test methods are the stock validators,
 * and AxisInfo stores the last axis value they compare against.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace BrataRen.CityMerge.Controls
{
public class ActionHandler
{
	internal string ActionID = string.Empty;
	internal List<KeyCode> InputMap;
	internal List<AxisInfo> AxisMap;

	internal bool Repeats = false;
	internal Func<List<KeyCode>, List<AxisInfo>, bool> Validator;
	internal bool InOrder = false;

	/// <summary>
	/// Together these two flags give the edge between last frame and this one that dispatch is
	/// based on.
	/// </summary>
	private bool TriggeredThisFrame = false;
	private bool TriggeredLastFrame = false;

	private List<IActionReceiver> ActionReceivers = new List<IActionReceiver>();

	public ActionHandler()
	{
	}

	public void Update()
	{
		DoValidation();
		UpdateAllReceivers();
	}

    private void DoValidation()
	{
		TriggeredLastFrame = TriggeredThisFrame;

		// With no Validator, TriggeredThisFrame keeps its previous value.
		if (Validator != null)
			TriggeredThisFrame = Validator(InputMap, AxisMap);
	}

	private void UpdateAllReceivers()
	{
		// A non-repeating handler skips the frame after any triggered frame, so a held input fires
		// once and is not re-sent while held.
		if (Repeats == false && TriggeredLastFrame == true)
			return;

		if (TriggeredThisFrame == false)
		{
			if (TriggeredLastFrame == true)
				DoActionEnd();
		}
		else if (TriggeredThisFrame == true)
			DoActionTrigger();
	}

	public void DoActionEnd()
	{
		foreach (IActionReceiver receiver in ActionReceivers)
			receiver.OnActionEnd(ActionID, UnityEngine.EventSystems.EventSystem.current);
	}

	public void DoActionTrigger()
	{
		foreach (IActionReceiver receiver in ActionReceivers)
			receiver.OnActionTrigger(ActionID, UnityEngine.EventSystems.EventSystem.current);
	}

    private static bool IsTouchOverGameObject() {
	    if (Input.touchCount == 0) 
            return false;
	    var eventSystem = EventSystem.current;
		// A touch counts if the pointer for its fingerId is over any GameObject.
		foreach (var touch in Input.touches) {
			if (eventSystem.IsPointerOverGameObject(touch.fingerId)) {
				return true;
            }
        }
	    return false;
    }
	
	public static bool TestKeysUp(List<KeyCode> inputMap, List<AxisInfo> axisMap)
	{
		if (inputMap != null)
		{
			foreach (KeyCode k in inputMap)
			{
				var eventSystem = EventSystem.current;
                // When the pointer or a touch is over a GameObject that Utils.IsUIObject rejects,
                // the test fails and the click is not taken as world input.
                if (eventSystem.IsPointerOverGameObject() || IsTouchOverGameObject()) {
						if (!Utils.IsUIObject(eventSystem))
						return false;
					}
				if (!Input.GetKeyUp(k))
					return false;
			}
		}
		// A null or empty key list passes, and axes are ignored.
		return true;
	}

	public static bool TestKeysDown(List<KeyCode> inputMap, List<AxisInfo> axisMap)
	{
		if (inputMap != null)
		{
			foreach (KeyCode k in inputMap)
			{
				var eventSystem = EventSystem.current;
                if (eventSystem.IsPointerOverGameObject() || IsTouchOverGameObject()) {
						if (!Utils.IsUIObject(eventSystem))	
							return false;
					}
						
				if (!Input.GetKeyDown(k))
					return false;
			}
		}
		return true;
	}

	public static bool TestAll(List<KeyCode> inputMap, List<AxisInfo> axisMap)
	{
		if (inputMap != null)
		{
			foreach (KeyCode k in inputMap)
			{
				if (!Input.GetKey(k))
					return false;
			}
		}

		if (axisMap != null)
		{
			foreach (AxisInfo info in axisMap)
			{
				float axisVal = Input.GetAxis(info.axisName);
				// Each axis must have changed since its last sample; on the first unchanged axis
				// the method returns, leaving later axes unsampled.
				if (info.frameLastValue == axisVal)
				{
					info.frameLastValue = axisVal;
					return false;
				}

				info.frameLastValue = axisVal;
			}
		}
		return true;
	}


	public static bool TestAny(List<KeyCode> inputMap, List<AxisInfo> axisMap)
	{
		if (inputMap != null)
		{
			foreach (KeyCode k in inputMap)
			{
				if (Input.GetKey(k))
					return true;
			}
		}

		if (axisMap != null)
		{
			foreach (AxisInfo info in axisMap)
			{
				float axisVal = Input.GetAxis(info.axisName);
				// Any held key or changed axis triggers; the first changed axis returns at once,
				// leaving later axes unsampled.
				if (info.frameLastValue != axisVal)
				{
					info.frameLastValue = axisVal;
					return true;
				}

				info.frameLastValue = axisVal;
			}
		}

		return false;
	}

	public bool AddActionReceiver(IActionReceiver receiver)
	{
		// Duplicate registration is refused with a warning and false, so a receiver is called at
		// most once per event.
		if (ActionReceivers.IndexOf(receiver) > -1)
		{
			Debug.LogWarning("Receiver: " + receiver.ToString() + " already registered.");
			return false;
		}

		ActionReceivers.Add(receiver);

		return true;
	}

	public bool RemoveActionReceiver(IActionReceiver receiver)
	{
		if (ActionReceivers.IndexOf(receiver) < 0)
		{
			Debug.LogWarning("Receiver: " + receiver.ToString() + " does not appear to be registered.");
			return false;
		}

		ActionReceivers.Remove(receiver);

		return true;
	}
}

public class AxisInfo
{
	public string axisName = string.Empty;
	/// <summary>
	/// Axis value from the previous test, compared with the new reading to detect movement.
	/// </summary>
	public float frameLastValue = 0.0f;
}
}
