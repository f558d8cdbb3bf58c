// The panels as a person sees and presses them: `click NAME` presses a button on the screen, `show`
// lists the open panels with the values they show.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using BrataRen.Framework.UI;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;

namespace CityMerge.Host
{
    public static class Panels
    {
        private static readonly FieldInfo OpenViews = typeof(UINavigationController).GetField("openViews", BindingFlags.NonPublic | BindingFlags.Instance);

        private static List<UIView> Open(UINavigationController navigation)
        {
            return navigation == null ? new List<UIView>() : (List<UIView>)OpenViews.GetValue(navigation);
        }

        /// <summary>
        /// Lays the pointer on the shown button of that name (the index-th of them, in screen
        /// order: active and on the screen), in the top open panel, else anywhere on the screen,
        /// and taps it; the event system clicks it.
        /// </summary>
        public static void Click(string name, int index)
        {
            var navigation = UnityEngine.Object.FindObjectOfType<UINavigationController>();
            Selectable button = Open(navigation).Select(view => Find(view, name, index)).LastOrDefault(b => b != null)
                ?? (navigation == null ? null : Find(navigation, name, index));
            if (button == null)
            {
                Console.WriteLine("? no button " + name);
                return;
            }
            Device.UnderPointer.Add(button.gameObject);
            Device.Press(KeyCode.Mouse0);
            Player.Tick(1f / 30f);
            Device.Release(KeyCode.Mouse0);
            Player.Tick(1f / 30f);
            Device.UnderPointer.Clear();
            Player.Run(0.5f);
        }

        /// <summary>
        /// An open panel covers the screen but for a band a tenth of its height at the top and at
        /// the bottom: the pointer there, or with no panel open, is over the world.
        /// </summary>
        public static void Cover()
        {
            Device.UnderPointer.Clear();
            List<UIView> open = Open(UnityEngine.Object.FindObjectOfType<UINavigationController>());
            float y = Device.MousePosition.y / Device.ScreenSize.y;
            if (open.Count > 0 && y > 0.1f && y < 0.9f) Device.UnderPointer.Add(open[open.Count - 1].gameObject);
        }

        private static Selectable Find(Component root, string name, int index)
        {
            return root.GetComponentsInChildren<Selectable>().Where(b => b.name == name && b.gameObject.activeInHierarchy && OnScreen(b.transform)).ElementAtOrDefault(index);
        }

        /// <summary>
        /// Whether the point where the button is anchored (its anchors on each parent's rect, moved
        /// by its anchored position) lies within the canvas: a button a tween slid away does not.
        /// </summary>
        private static bool OnScreen(Transform t)
        {
            Vector2 point = Vector2.zero;
            for (; t is RectTransform r && t.parent is RectTransform p; t = p)
                point += new Vector2(((r.anchorMin.x + r.anchorMax.x) / 2 - 0.5f) * p.rect.width, ((r.anchorMin.y + r.anchorMax.y) / 2 - 0.5f) * p.rect.height) + r.anchoredPosition;
            return t.parent != null || !(t is RectTransform canvas) || canvas.rect.Contains(point);
        }

        /// <summary>
        /// Where the main camera looks and its size; the music playing and the sounds played since
        /// the last show; each open panel, bottom first, with the texts it shows and the state of
        /// its toggles.
        /// </summary>
        public static void Show()
        {
            Camera camera = Camera.main;
            Console.WriteLine("camera " + camera.transform.position.x.ToString("0.##", CultureInfo.InvariantCulture) + " "
                + camera.transform.position.y.ToString("0.##", CultureInfo.InvariantCulture) + " size " + camera.orthographicSize.ToString("0.##", CultureInfo.InvariantCulture));
            foreach (AudioSource source in UnityEngine.Object.FindObjectsOfType<AudioSource>())
                if (source.isPlaying) Console.WriteLine("music " + source.clip.name);
            if (AudioSource.Played.Any(clip => clip != null)) Console.WriteLine("played " + string.Join(" ", AudioSource.Played.Where(clip => clip != null)));
            AudioSource.Played.Clear();
            foreach (UIView view in Open(UnityEngine.Object.FindObjectOfType<UINavigationController>()))
            {
                Console.WriteLine("panel " + view.viewId);
                foreach (Component c in view.GetComponentsInChildren<Component>())
                {
                    string value = c is Text text ? text.text : c is TMPro.TMP_Text tmp ? tmp.text : c is Toggle toggle ? (toggle.isOn ? "on" : "off") : null;
                    if (!string.IsNullOrEmpty(value)) Console.WriteLine("  " + c.name + " = " + value);
                }
            }
        }
    }
}
