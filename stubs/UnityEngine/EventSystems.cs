// Stand-in for the Unity engine's EventSystem (UnityEngine.EventSystems) and RectTransformUtility, for
// a screen-space overlay canvas. What is under the pointer is what the host lays there
// (StandIn.Device.UnderPointer, topmost first); an inactive object, or one whose Graphic takes no
// raycasts, lets the pointer through. Each frame a press of Mouse0 goes to the first IPointerDownHandler
// from the topmost hit up its parents, and the release clicks the IPointerClickHandler found the same
// way when it is the object that took the press.
using System.Collections.Generic;
using UnityEngine.StandIn;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    public interface IPointerDownHandler
    {
        void OnPointerDown(PointerEventData eventData);
    }

    public interface IPointerClickHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }

    public class PointerEventData
    {
        public Vector2 pressPosition { get; set; }

        /// <summary>An overlay canvas has no camera.</summary>
        public Camera pressEventCamera { get { return null; } }
    }

    public struct RaycastResult
    {
        public GameObject gameObject { get; set; }
    }

    public class EventSystem : MonoBehaviour
    {
        private PointerEventData press;
        private GameObject pressed;

        public static EventSystem current { get; set; }

        private void OnEnable() { current = this; }

        private void OnDisable() { if (current == this) current = null; }

        public bool IsPointerOverGameObject() { return Hits().Count > 0; }

        /// <summary>The mouse and every touch share the one pointer the host places.</summary>
        public bool IsPointerOverGameObject(int pointerId) { return Hits().Count > 0; }

        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
            foreach (GameObject go in Hits()) raycastResults.Add(new RaycastResult { gameObject = go });
        }

        private static List<GameObject> Hits()
        {
            return Device.UnderPointer.FindAll(go => go != null && go.activeInHierarchy && go.GetComponent<Graphic>()?.raycastTarget != false);
        }

        private void Update()
        {
            List<GameObject> hits = Hits();
            if (Input.GetKeyDown(KeyCode.Mouse0))
            {
                press = new PointerEventData { pressPosition = Input.mousePosition };
                pressed = null;
                if (hits.Count > 0)
                {
                    IPointerDownHandler down = Handler<IPointerDownHandler>(hits[0]);
                    down?.OnPointerDown(press);
                    pressed = ((Component)down ?? (Component)Handler<IPointerClickHandler>(hits[0]))?.gameObject;
                }
            }
            if (Input.GetKeyUp(KeyCode.Mouse0) && pressed != null)
            {
                IPointerClickHandler click = hits.Count > 0 ? Handler<IPointerClickHandler>(hits[0]) : null;
                if (click != null && ((Component)click).gameObject == pressed) click.OnPointerClick(press);
                pressed = null;
            }
        }

        private static T Handler<T>(GameObject go) where T : class
        {
            for (Transform t = go.transform; t != null; t = t.parent)
            {
                T handler = t.gameObject.GetComponent<T>();
                if (handler != null) return handler;
            }
            return null;
        }
    }
}

namespace UnityEngine
{
    public static class RectTransformUtility
    {
        /// <summary>On an overlay canvas positions are screen pixels: the local point is the screen point less the rect's position.</summary>
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = screenPoint - (Vector2)rect.position;
            return true;
        }
    }
}
