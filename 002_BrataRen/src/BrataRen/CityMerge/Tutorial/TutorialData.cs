/*
 * Serializable description of one tutorial, plus a root wrapper holding an array of them. The
 * controller reads the condition, display, dismissal and completion fields and keeps the running
 * enumerator in loop.
 */
using Newtonsoft.Json;
using UnityEngine;

namespace BrataRen.CityMerge.Tutorial
{
    [System.Serializable]
    public class TutorialData
    {
        public string id;
        public string type;
        public int step;

        public string[] conditions;

        public bool showHighlight;
        public Rect[] highlightRects;
        public Rect[] highlightRectsiPhoneX;
        public bool isAlignedToRight;
        public bool isAlignedToLeft;

        public string text;

        public string buttonText;
        public Rect buttonRect;

        public Vector2 popupPosition;
        public Vector2 popupPositioniPhoneX;

        public string animation;
        public bool showAnimation;
        public Vector2 animationPosition;
        public Vector2 animationPositioniPhoneX;

        public bool hasArrow;
        public float arrowRotation;
        public Vector2 arrowPosition;

        /// <summary>
        /// One of the dismissal names the controller checks, such as "tap_anywhere" or
        /// "button_click". completeWhen names a trigger, or is null to complete on dismissal.
        /// </summary>
        public string dismissWhen;
        public string completeWhen;

        public bool isCompleted;

        public string[] hideUI;

        public bool raycast;

        public bool pauseGame;

        public bool ignoreWeirdLoop;

        /// <summary>
        /// JsonIgnore excludes this field from JSON. The controller sets it when the tutorial
        /// starts.
        /// </summary>
        [JsonIgnore]
        public System.Collections.IEnumerator loop;
    }

    [System.Serializable]
    public class TutorialDataRoot
    {
        public TutorialData[] tutorialData;
    }
}
