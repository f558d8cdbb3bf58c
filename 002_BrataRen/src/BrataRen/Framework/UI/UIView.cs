using UnityEngine;

namespace BrataRen.Framework.UI
{
    /// <summary>
    /// A panel the navigation controller shows and hides by its viewId, with the transitions it
    /// runs on the way in and out.
    /// </summary>
    public class UIView : MonoBehaviour
    {
        public string viewId;

        public TransitionParameters transitionIn = new TransitionParameters { transitionType = TransitionController.TransitionType.ScaleUp };
        public TransitionParameters transitionOut = new TransitionParameters { transitionType = TransitionController.TransitionType.ScaleDown };

        /// <summary>
        /// False keeps a tap outside the panel from closing it.
        /// </summary>
        public bool IsClosable { get; set; } = true;

        protected virtual void Awake()
        {
        }

        public virtual bool CanClose()
        {
            return IsClosable;
        }

        public TransitionParameters GetTransitionInParameters()
        {
            return transitionIn;
        }

        public TransitionParameters GetTransitionOutParameters()
        {
            return transitionOut;
        }
    }
}
