/*
 * Switches a Button between named states chosen by a bound string. The matching State's
 * enabledState objects are activated and its disabledState objects deactivated, and interactable
 * is set from it.
 */
using System.Collections.Generic;
using BrataRen.Framework.DataBinding.Core;
using UnityEngine;
using UnityEngine.UI;

namespace BrataRen.Framework.DataBinding.UnityComponents
{
    public class ButtonStateBinding : ComponentBinding<Button, string>
    {
        public List<State> buttonStates;

        protected override void OnValueChanged(string value)
        {
            // Null, empty or unknown ids leave the button as it is.
            if (!string.IsNullOrEmpty(value))
            {
                SetState(value);
            }
        }

        private void SetActiveObjects(List<GameObject> targets, bool active)
        {
            foreach (GameObject target in targets)
            {
                target.SetActive(active);
            }
        }

        private void SetState(string stateId)
        {
            State buttonState = GetStateData(stateId);
            if (buttonState != null)
            {
                // Activation runs before deactivation, so an object listed in both ends up
                // inactive.
                SetActiveObjects(buttonState.enabledState, true);
                SetActiveObjects(buttonState.disabledState, false);
                component.interactable = buttonState.isInteractable;
            }
        }

        private State GetStateData(string stateId)
        {
            return buttonStates.Find(o => o.stateId == stateId);
        }
    }
}
