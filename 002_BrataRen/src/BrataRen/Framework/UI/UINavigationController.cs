using System.Collections.Generic;
using UnityEngine;

namespace BrataRen.Framework.UI
{
    /// <summary>
    /// Shows the views placed under it as a stack of panels: a pushed view is activated on top and
    /// transitioned in, a closed one is taken off and transitioned out, then deactivated. Views
    /// never pushed (the HUD) keep the state the scene gave them. The controller registered for a
    /// view hears when it appears and disappears.
    /// </summary>
    public class UINavigationController : MonoBehaviour
    {
        private readonly Dictionary<string, IUIController> controllers = new Dictionary<string, IUIController>();
        private readonly List<UIView> openViews = new List<UIView>();
        private readonly TransitionController transitionController = new TransitionController();
        private Dictionary<string, UIView> views;
        private int runningTransitions;

        public UIEventSystem EventSystem
        {
            get { return GetComponent<UIEventSystem>(); }
        }

        protected virtual void Start()
        {
        }

        /// <summary>
        /// Views are found under this object on first use, inactive ones too.
        /// </summary>
        public T GetRegisteredView<T>(string viewId) where T : UIView
        {
            if (views == null)
            {
                views = new Dictionary<string, UIView>();
                foreach (UIView view in GetComponentsInChildren<UIView>(true))
                {
                    views[view.viewId] = view;
                }
            }
            return (T)views[viewId];
        }

        public void RegisterController(IUIController controller, string viewId)
        {
            controllers[viewId] = controller;
        }

        public T GetController<T>() where T : class, IUIController
        {
            foreach (IUIController controller in controllers.Values)
            {
                if (controller is T)
                {
                    return (T)controller;
                }
            }
            return null;
        }

        /// <summary>
        /// A view already open is moved to the top and appears again.
        /// </summary>
        public void PushView(string viewId, bool animated = true)
        {
            UIView view = GetRegisteredView<UIView>(viewId);
            openViews.Remove(view);
            openViews.Add(view);
            view.gameObject.SetActive(true);
            if (animated)
            {
                runningTransitions++;
                transitionController.TransitionInView(view, v => runningTransitions--);
            }
            IUIController controller;
            if (controllers.TryGetValue(viewId, out controller))
            {
                controller.OnViewAppear();
            }
        }

        /// <summary>
        /// Closing a view that is not open does nothing.
        /// </summary>
        public void CloseView(string viewId, bool animated = true)
        {
            UIView view = GetRegisteredView<UIView>(viewId);
            if (!openViews.Remove(view))
            {
                return;
            }
            if (animated)
            {
                runningTransitions++;
                transitionController.TransitionOutView(view, OnTransitionOutComplete);
            }
            else
            {
                view.gameObject.SetActive(false);
            }
            IUIController controller;
            if (controllers.TryGetValue(viewId, out controller))
            {
                controller.OnViewDisappear();
            }
        }

        public void CloseAllViews()
        {
            foreach (UIView view in openViews.ToArray())
            {
                CloseView(view.viewId);
            }
        }

        /// <summary>
        /// Closes the top view unless it cannot be closed now.
        /// </summary>
        public void CloseCurrentView()
        {
            if (openViews.Count > 0 && openViews[openViews.Count - 1].CanClose())
            {
                CloseView(openViews[openViews.Count - 1].viewId);
            }
        }

        public bool IsInTransition()
        {
            return runningTransitions > 0;
        }

        public bool IsShowingPanel()
        {
            return openViews.Count > 0;
        }

        /// <summary>
        /// A view pushed again while it was going out stays shown.
        /// </summary>
        private void OnTransitionOutComplete(UIView view)
        {
            runningTransitions--;
            if (!openViews.Contains(view))
            {
                view.gameObject.SetActive(false);
            }
        }
    }
}
