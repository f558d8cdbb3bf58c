/*
 * Animates UI views in and out with LeanTween, choosing the tween from each view's transition
 * parameters. TransitionInView and TransitionOutView take the parameters from the view and store
 * the callback and view in them. PerformTransition then starts the tween, and its completion calls
 * OnTweenComplete, which hands the view to the callback. Every tween lasts the 0.2-second
 * duration.
 */
using UnityEngine;

namespace BrataRen.Framework.UI
{
    public class TransitionController
    {
        float duration = 0.2f;
        float bgDuration = 0.15f;

        public enum TransitionType
        {
            SlideIn,
            SlideOut,
            FadeIn,
            FadeOut,
            ScaleUp,
            ScaleDown,
        }

        public TransitionController()
        {

        }

        public void Init()
        {

        }


        public void TransitionInView(UIView view, System.Action<UIView> onComplete)
        {
            TransitionParameters parameters = view.GetTransitionInParameters();
            // The parameters object comes from the view and is written to here, so any earlier
            // callback and target are replaced.
            parameters.onComplete = onComplete;
            parameters.targetView = view;
            PerformTransition(view, parameters);
        }

        public void TransitionOutView(UIView view, System.Action<UIView> onComplete)
        {
            TransitionParameters parameters = view.GetTransitionOutParameters();
            parameters.onComplete = onComplete;
            parameters.targetView = view;
            PerformTransition(view, parameters);
        }

        private void PerformTransition(UIView view, TransitionParameters tParams)
        {
            GameObject viewObject = view.gameObject;
            LTDescr tween = null;

            switch (tParams.transitionType)
            {
                case TransitionType.SlideIn:
                    // The Vector3 values are cast to Vector2, which drops z. The view jumps to the
                    // start position, then its anchored position is tweened to the end. SlideIn
                    // and SlideOut run identical code, so the direction comes only from the
                    // values.
                    viewObject.GetComponent<RectTransform>().anchoredPosition = (Vector2)tParams.startVal;
                    tween = LeanTween.value(viewObject.gameObject, viewObject.GetComponent<RectTransform>().anchoredPosition, (Vector2)tParams.endVal,
                                       duration).
                                               setOnUpdate((Vector2 val) =>
                    {
                        viewObject.GetComponent<RectTransform>().anchoredPosition = val;
                    });
                    break;
                case TransitionType.SlideOut:
                    viewObject.GetComponent<RectTransform>().anchoredPosition = (Vector2)tParams.startVal;
                    tween = LeanTween.value(viewObject.gameObject, viewObject.GetComponent<RectTransform>().anchoredPosition, (Vector2)tParams.endVal,
                                       duration).
                                               setOnUpdate((Vector2 val) =>
                    {
                        viewObject.GetComponent<RectTransform>().anchoredPosition = val;
                    });
                    break;
                case TransitionType.FadeIn:
                    // Fades tween the CanvasGroup alpha from its current value, so the view needs
                    // a CanvasGroup, and fading in an already opaque view changes nothing.
                    tween = LeanTween.alphaCanvas(viewObject.GetComponent<CanvasGroup>(), 1f, duration).setEase(LeanTweenType.easeOutSine);
                    break;
                case TransitionType.FadeOut:
                    tween = LeanTween.alphaCanvas(viewObject.GetComponent<CanvasGroup>(), 0f, duration).setEase(LeanTweenType.easeOutSine);
                    break;
                case TransitionType.ScaleUp:
                    // The scale is reset first, so ScaleUp grows from zero with an easeOutBack
                    // overshoot past one, and ScaleDown shrinks from one to zero.
                    viewObject.transform.localScale = Vector3.zero;
                    tween = LeanTween.scale(viewObject, Vector3.one, duration).setEase(LeanTweenType.easeOutBack);
                    break;
                case TransitionType.ScaleDown:
                    viewObject.transform.localScale = Vector3.one;
                    tween = LeanTween.scale(viewObject, Vector3.zero, duration).setEase(LeanTweenType.easeInBack);
                    break;
            }


            // Each listed type creates a tween. Only a value outside the enum leaves it null, and
            // then onComplete is never called.
            if (tween != null)
            {
                tween.setOnComplete(() =>
                {
                    OnTweenComplete(tParams);
                });
            }
        }

        public void OnTweenComplete(TransitionParameters tParams)
        {
            if (tParams.onComplete != null)
            {
                tParams.onComplete(tParams.targetView);
            }
        }
    }
}
