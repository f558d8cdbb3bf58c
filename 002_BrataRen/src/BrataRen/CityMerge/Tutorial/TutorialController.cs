/*
 * Runs data-driven tutorials one at a time against a static trigger context shared by every
 * controller. Incomplete tutorials are queued in their given order. Whenever none is active, the
 * first one whose condition triggers are all present starts as an enumerator that Update steps
 * once per call. On dismissal a tutorial raises "after_<id>" and then either completes at once or
 * waits for its completeWhen trigger. Completion raises "<id>_completed", which can satisfy later
 * tutorials' conditions.
 */
using BrataRen.CityMerge.Controllers;
using BrataRen.CityMerge.Trackers;
using BrataRen.Framework.Services;
using BrataRen.Framework.Services.Database;
using BrataRen.Framework.UI;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace BrataRen.CityMerge.Tutorial
{
    public class TutorialController
    {
        public delegate void TutorialHandler(string tutorialId);
        public static event TutorialHandler OnComplete;

        /// <summary>
        /// Static, so triggers raised by any controller or by game code are visible to all
        /// controllers and survive the creation of a new controller.
        /// </summary>
        public static readonly TutorialContext context = new TutorialContext();

        private bool _isEnabled;
        public bool isRunning { get; private set; }
        public bool shouldDisableInput { get; private set; }
        public readonly List<TutorialData> tutorials;

        private TutorialData activeTutorial;
        private readonly Dictionary<string, TutorialData> awaitingTutorials;

        public TutorialController(TutorialData[] tutorials)
        {
            awaitingTutorials = new Dictionary<string, TutorialData>();

            this.tutorials = new List<TutorialData>();

            foreach (TutorialData tutorial in tutorials)
            {
                // Completed tutorials are not queued but still seed their "_completed" and
                // "after_" triggers, so tutorials that depend on them can start.
                if (tutorial.isCompleted)
                {
                    context.AddTrigger(tutorial.id + "_completed");
                    context.AddTrigger("after_" + tutorial.id);
                }
                else
                {
                    this.tutorials.Add(tutorial);
                }
            }
        }

        public bool isEnabled
        {
            get { return _isEnabled; }
            set
            {
                // Enable or Disable runs only when the value changes, so setting the same value
                // twice never subscribes the handler twice.
                if (value != _isEnabled)
                {
                    if (value) Enable();
                    else Disable();
                }
            }
        }

        public void Enable()
        {
            _isEnabled = true;
            context.OnTriggerAdd += OnTriggerAdd;
        }

        public void Disable()
        {
            _isEnabled = false;
            context.OnTriggerAdd -= OnTriggerAdd;
        }

        /// <summary>
        /// Steps the active tutorial's enumerator once per call; with nothing active, queued or
        /// awaiting completion the controller turns itself off.
        /// </summary>
        public void Update(float deltaTime)
        {
            if (isEnabled)
            {
                if (activeTutorial != null)
                {
                    // Each step re-checks the dismissal flag inside TutorialLoop, or runs its
                    // teardown once the flag is set.
                    activeTutorial.loop.MoveNext();
                }
                else if (tutorials.Count > 0)
                {
                    // Polling here starts tutorials whose triggers were already present without a
                    // new trigger arriving, such as ones added while the controller was disabled.
                    CheckAwaitingTutorials();
                }
                else if (awaitingTutorials.Count == 0) Disable();
            }
        }


        private void OnTriggerAdd(string triggerName)
        {
            // Every added trigger is first forwarded to OnComplete, so subscribers receive raw
            // trigger names as well as the tutorial ids that CompleteTutorial sends.
            TutorialFinishControl(triggerName);

            if (activeTutorial == null)
            {
                CheckAwaitingTutorials();
            }


            // A tutorial waiting on this trigger is removed before it completes. CompleteTutorial
            // adds "<id>_completed", which re-enters this handler and may start the next tutorial.
            if (awaitingTutorials.ContainsKey(triggerName))
            {
                TutorialData tutorial = awaitingTutorials[triggerName];
                awaitingTutorials.Remove(triggerName);
                CompleteTutorial(tutorial);
            }
        }

        private void CheckAwaitingTutorials()
        {
            // List order sets priority, and the first startable entry wins. Removing it during the
            // loop is harmless because the loop breaks right after.
            for (int i = 0; i < tutorials.Count; i++)
            {
                TutorialData tutorial = tutorials[i];

                if (CanStart(tutorial))
                {
                    activeTutorial = tutorial;
                    activeTutorial.loop = TutorialLoop(activeTutorial);
                    // The first MoveNext runs TutorialLoop's whole setup up to its first yield, so
                    // the panel is shown before this method returns.
                    activeTutorial.loop.MoveNext();

                    tutorials.Remove(tutorial);
                    break;
                }
            }
        }

        private bool CanStart(TutorialData tutorial)
        {
            if (tutorial.isCompleted)
            {
                return false;
            }

            // Every condition must already be a trigger. An empty conditions array lets the
            // tutorial start on the first check.
            for (int i = 0; i < tutorial.conditions.Length; i++)
            {
                if (!context.HasTrigger(tutorial.conditions[i]))
                {
                    return false;
                }
            }

            return true;
        }

        private IEnumerator TutorialLoop(TutorialData tutorial)
        {
            // Setting timeScale to 0 freezes scaled time while the tutorial shows; it is set back
            // to 1 after dismissal.
            if (tutorial.pauseGame)
            {
                Time.timeScale = 0;
            }
            isRunning = true;


            RectTransform canvasRectTransform = Object.FindObjectOfType<UINavigationController>().GetComponent<RectTransform>();

            TutorialPanel panel = TutorialPanel.Show(tutorial.raycast);
            panel.ignoreWeirdLoop = tutorial.ignoreWeirdLoop;

            panel.SetText(tutorial.text);
            panel.SetPopupPosition(tutorial.popupPosition);

            if (tutorial.id == "AimShootTut")
            {
                panel.SetAimShootPopUpActive(true);
            }
            else
            {
                panel.SetAimShootPopUpActive(false);
            }

            // Highlights are shifted by the canvas's excess over a 1080×1920 layout. Left-aligned
            // tutorials are not moved, and isAlignedToLeft wins over isAlignedToRight.
            // Right-aligned ones move by the full excess and all others by half. For a 1242×2208
            // canvas the centred shift is +81, +144. A coordinate within 0.00001 of zero keeps its
            // value.
            if (tutorial.showHighlight)
            {
                foreach (Rect rect in tutorial.highlightRects)
                {
                    Rect newRect = rect;
                    if (!tutorial.isAlignedToLeft)
                    {
                        if (tutorial.isAlignedToRight)
                        {
                            newRect.x += System.Math.Abs(newRect.x) < 0.00001 ? 0 : canvasRectTransform.rect.width - 1080;
                            newRect.y += System.Math.Abs(newRect.y) < 0.00001 ? 0 : canvasRectTransform.rect.height - 1920;
                        }
                        else
                        {
                            newRect.x += System.Math.Abs(newRect.x) < 0.00001 ? 0 : (canvasRectTransform.rect.width - 1080) / 2;
                            newRect.y += System.Math.Abs(newRect.y) < 0.00001 ? 0 : (canvasRectTransform.rect.height - 1920) / 2;
                        }

                    }
                    panel.SetHighlight(newRect);
                }
            }

            panel.SetAnimationActive(tutorial.showAnimation);
            if (tutorial.showAnimation)
            {
                Vector2 animationPosition = tutorial.animationPosition;
                panel.SetAnimationTrigger(tutorial.animation);
                // Uses the same shift rules as the highlights, except that zero coordinates are
                // shifted too.
                if (!tutorial.isAlignedToLeft)
                {
                    if (tutorial.isAlignedToRight)
                    {
                        animationPosition.x += canvasRectTransform.rect.width - 1080;
                        animationPosition.y += canvasRectTransform.rect.height - 1920;
                    }
                    else
                    {
                        animationPosition.x += (canvasRectTransform.rect.width - 1080) / 2;
                        animationPosition.y += (canvasRectTransform.rect.height - 1920) / 2;
                    }

                }
                panel.SetAnimationPosition(animationPosition);
            }

            panel.SetArrowActive(tutorial.hasArrow);
            if (tutorial.hasArrow)
            {
                panel.SetArrowPosition(tutorial.arrowPosition, tutorial.arrowRotation);
            }

            GameObject[] hiddenUIs = new GameObject[0];
            // GameObject.Find only finds active objects, and the result is deactivated directly,
            // so every listed name must match an active object.
            if (tutorial.hideUI != null)
            {
                hiddenUIs = new GameObject[tutorial.hideUI.Length];

                for (int i = 0; i < hiddenUIs.Length; i++)
                {
                    hiddenUIs[i] = GameObject.Find(tutorial.hideUI[i]);

                    hiddenUIs[i].SetActive(false);
                }
            }

            // The dismissWhen value picks which panel or game event sets this flag. The lambdas
            // capture this local, so the wait loop below sees the change on its next step.
            bool finishTutorial = false;
            if (tutorial.dismissWhen.Equals("tap_anywhere"))
            {
                panel.OnClickOther += () => finishTutorial = true;
                panel.OnClickHighlight += () => finishTutorial = true;
            }
            else if (tutorial.dismissWhen.Equals("tap_highlight"))
            {
                panel.OnClickHighlight += () => finishTutorial = true;
            }
            else if (tutorial.dismissWhen.Equals("finger_down"))
            {
                panel.OnFingerDown += () => finishTutorial = true;
            }
            else if (tutorial.dismissWhen.Equals("button_click"))
            {
                // Stays true only while a button-dismissed tutorial waits for its button. A
                // zero-width buttonRect keeps the panel's own button layout.
                shouldDisableInput = true;
                panel.SetButtonText(tutorial.buttonText);
                if (tutorial.buttonRect.size.x > 0)
                {
                    panel.SetButtonSizeAndPosition(tutorial.buttonRect);
                }
                panel.SetButtonState(true);
                panel.OnButtonClick += () => finishTutorial = true;
            }
            else if (tutorial.dismissWhen.Equals("open_crate"))
            {
                CrateOpenerController.OnTutorialCrateOpen += () => finishTutorial = true;
            }
            else if (tutorial.dismissWhen.Equals("merge_building"))
            {
                GameController.OnTutorialMerge += () => finishTutorial = true;
            }

            if (tutorial.id.Equals("ChestIntroduction4"))
            {
                // After a 2-second LeanTween delay, the panel's GameObject is set active.
                LeanTween.delayedCall(2f, () =>
                {
                    if (tutorial.id.Equals("ChestIntroduction4"))
                    {
                        panel.gameObject.SetActive(true);
                    }
                });
            }

            while (!finishTutorial)
                yield return null;

            Debug.Log(tutorial.id + " ended");

            // State is reset before "after_<id>" is added, because that trigger can start the next
            // tutorial inside this step. Resetting later would overwrite the new tutorial's state.
            isRunning = false;
            activeTutorial = null;
            shouldDisableInput = false;

            if (tutorial.pauseGame)
            {
                Time.timeScale = 1;
            }

            for (int i = 0; i < hiddenUIs.Length; i++)
            {
                hiddenUIs[i].SetActive(true);
            }

            // A null completeWhen completes the tutorial now; otherwise it waits keyed by that
            // trigger. Dictionary.Add throws on a duplicate key, so only one tutorial may wait on
            // a given trigger at a time.
            bool shouldComplete = tutorial.completeWhen == null;
            context.AddTrigger("after_" + tutorial.id);

            if (!shouldComplete)
            {
                awaitingTutorials.Add(tutorial.completeWhen, tutorial);
            }
            else
            {
                CompleteTutorial(tutorial);
            }


            // The panel is destroyed last, after the trigger handlers above may already have shown
            // the next tutorial's panel.
            panel.Destroy();
        }

        private void CompleteTutorial(TutorialData tutorial)
        {
            // Marks the data completed, raises "<id>_completed" for dependent tutorials, reports
            // the id and step to analytics, notifies OnComplete with the id, and asks the data
            // store to persist.
            tutorial.isCompleted = true;
            context.AddTrigger(tutorial.id + "_completed");
            TutorialTracker.TrackTutorial(tutorial.id, tutorial.step); if (OnComplete != null)
            {
                OnComplete(tutorial.id);
            }

            ServiceLocator.Instance.GetService<IDataStore>().PersistData();
        }

        private void TutorialFinishControl(string triggerName)
        {
            if (OnComplete != null)
            {
                OnComplete(triggerName);
            }
        }
    }
}
