/*
 * Switches groups of GameObjects on and off from a bound state id. Each State lists objects to
 * enable and objects to disable, and the first State whose stateId matches the value has both
 * lists applied.
 */
using BrataRen.Framework.DataBinding;
using BrataRen.Framework.DataBinding.Utils;
using System.Collections.Generic;
using UnityEngine;


namespace BrataRen.Framework.DataBinding.UnityComponents
{

    [System.Serializable]
    public class State
    {
        public string stateId;
        public bool isInteractable;
        public List<GameObject> enabledState = new List<GameObject>();
        public List<GameObject> disabledState = new List<GameObject>();
    }


    public class StateBinding : ComponentBinding<GameObject, string>
    {
        public List<State> states;


        override protected void OnValueChanged(string value)
        {
            // Null or empty ids are ignored, so the objects keep the previous state.
            if (!string.IsNullOrEmpty(value))
            {
                SetState(value);
            }
        }

        private void SetActiveObjects(List<GameObject> targets,bool active)
        {
            foreach (var target in targets)
            {
                target.SetActive(active);
            }
        }

        private void SetState(string stateId)
        {
            var state = GetStateData(stateId);
            if (state != null)
            {
                SetActiveObjects(state.enabledState, true);
                // Disabling runs second, so an object listed in both lists ends up inactive.
                SetActiveObjects(state.disabledState, false);
            }
        }

        private State GetStateData(string stateId)
        {
            // An unknown id gives null from Find and changes nothing.
            return states.Find(o=> { return o.stateId == stateId; });
        }

    }


}
