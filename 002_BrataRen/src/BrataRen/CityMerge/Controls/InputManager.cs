/*
 * Owns the named action handlers and ticks each one every frame. Awake registers press and release
 * handlers for the left mouse button. BindReceiver and UnbindReceiver attach listeners by action
 * id, and an unknown id logs a warning and returns false.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BrataRen.CityMerge.Controls
{
public class InputManager : Singleton<InputManager>
{
    /// <summary>
    /// Keys are action ids; Dictionary.Add throws if two handlers share an id.
    /// </summary>
    private Dictionary<string, ActionHandler> mActionMap = new Dictionary<string, ActionHandler>();

    public float mouseWheelVal = 0.0f;

    private void Awake()
    {
        ActionHandler leftHandDown = new ActionHandler()
        {
            ActionID = "LeftMouseDown",
            Repeats = false,
            InputMap = new List<KeyCode>(new KeyCode[] { KeyCode.Mouse0 }),
            Validator = ActionHandler.TestKeysDown
        };

        ActionHandler leftHandUp = new ActionHandler()
        {
            ActionID = "LeftMouseUp",
            Repeats = false,
            InputMap = new List<KeyCode>(new KeyCode[] { KeyCode.Mouse0 }),
            Validator = ActionHandler.TestKeysUp
        };

		mActionMap.Add(leftHandDown.ActionID, leftHandDown);
        mActionMap.Add(leftHandUp.ActionID, leftHandUp);
    }

    private void Start()
    {
    }

    private void Update()
    {
        // Each frame every handler validates its input and notifies its receivers.
        foreach (KeyValuePair<string, ActionHandler> pair in mActionMap)
        {
            pair.Value.Update();
        }
    }

    public bool BindReceiver(string actionID, IActionReceiver receiver)
    {
        if (!mActionMap.ContainsKey(actionID))
        {
            Debug.LogWarning("Failed attempting to beind receiver to action with ID: " + actionID);
            return false;
        }

        return mActionMap[actionID].AddActionReceiver(receiver);
    }

    public bool UnbindReceiver(string actionID, IActionReceiver receiver)
    {
        if (!mActionMap.ContainsKey(actionID))
        {
            Debug.LogWarning("Failed attemping to unbind receiver from action with ID: " + actionID);
            return false;
        }

        return mActionMap[actionID].RemoveActionReceiver(receiver);
    }
}
}
