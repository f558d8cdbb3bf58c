/*
 * MonoBehaviour base that finds the scene's navigation controller on Awake and exposes it, and its
 * event system, to subclasses.
 */
using System;
using UnityEngine;

namespace BrataRen.Framework.UI
{
    public class UIEventDispatcher : MonoBehaviour
    {
        protected UINavigationController uiNavigationController;

        protected UIEventSystem EventSystem
        {
            get
            {
                return uiNavigationController.EventSystem;
            }
        }

        protected UINavigationController NavController
        {
            get
            {
                return this.uiNavigationController;
            }
        }

        protected T GetNavController<T>()
        {
            // Convert.ChangeType returns the controller unchanged when it already is a T;
            // otherwise it needs IConvertible or throws InvalidCastException.
            return (T)Convert.ChangeType(this.uiNavigationController, typeof(T));
        }

        protected virtual void Awake()
        {
            this.ResolveNavigationController();
        }

        protected virtual void ResolveNavigationController()
        {
            // If no controller is found, this stays null and EventSystem throws when accessed.
            this.uiNavigationController = FindObjectOfType<UINavigationController>();
        }

        protected virtual void SendUIEvent(string eventName, object senderObj, object payload)
        {

        }
    }
}
