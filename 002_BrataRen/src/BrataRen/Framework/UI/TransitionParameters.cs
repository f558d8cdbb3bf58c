/*
 * Per-view transition settings. Only slides use the start and end values, and the controller fills
 * in the callback and target.
 */
using UnityEngine;

namespace BrataRen.Framework.UI
{
    [System.Serializable]
    public class TransitionParameters
    {
        public Vector3 startVal;
        public Vector3 endVal;

        public TransitionController.TransitionType transitionType;

        public System.Action<UIView> onComplete;
        public UIView targetView;
    }
}
