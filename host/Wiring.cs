// The scene's wiring, as a Unity scene holds it: every unset serialized reference of a scene object
// gets the scene's own object of that type (a camera, a view or a game behaviour it already holds),
// or else a new blank child named after the field carrying the component asked for; unset lists
// and strings are empty, as Unity's serializer leaves them.
using System;
using System.Collections;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.StandIn;

namespace CityMerge.Host
{
    public static class Wiring
    {
        /// <summary>Adds the component to the object and fills its references.</summary>
        public static T Add<T>(GameObject go) where T : Component
        {
            return (T)Fill(go.AddComponent(typeof(T)), 3);
        }

        public static Component Fill(Component component)
        {
            return Fill(component, 3);
        }

        private static Component Fill(Component component, int depth)
        {
            for (Type t = component.GetType(); t != null && t.Assembly != typeof(GameObject).Assembly; t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsNotSerialized || !(f.IsPublic || f.IsDefined(typeof(SerializeField)))) continue;
                    object value = f.GetValue(component);
                    if (value is UnityEngine.Object o ? o != null : value != null) continue;
                    f.SetValue(component, Make(component, f.Name, f.FieldType, depth));
                }
            }
            return component;
        }

        private static object Make(Component owner, string name, Type type, int depth)
        {
            if (type == typeof(string)) return string.Empty;
            if (type.IsArray) return Array.CreateInstance(type.GetElementType(), 0);
            if (typeof(IList).IsAssignableFrom(type) && type.IsGenericType) return Activator.CreateInstance(type);
            if (type == typeof(GameObject)) return depth > 0 ? Child(owner, name).gameObject : null;
            if (!typeof(Component).IsAssignableFrom(type) || type.IsAbstract) return null;
            Component existing = Scene(type);
            if (existing != null) return existing;
            if (depth == 0) return null;
            if (typeof(Transform).IsAssignableFrom(type)) return Child(owner, name);
            return Fill(Child(owner, name).gameObject.AddComponent(type), depth - 1);
        }

        /// <summary>The scene's object of a camera or game type, if it holds one.</summary>
        private static Component Scene(Type type)
        {
            if ((type.Assembly == typeof(GameObject).Assembly || type.Assembly == typeof(TMPro.TMP_Text).Assembly) && type != typeof(Camera)) return null;
            return Player.Objects.SelectMany(go => go.GetComponentsInChildren<Component>(true))
                .FirstOrDefault(c => type.IsInstanceOfType(c));
        }

        private static Transform Child(Component owner, string name)
        {
            var go = owner.transform is RectTransform ? new GameObject(name, typeof(RectTransform)) : new GameObject(name);
            go.transform.SetParent(owner.transform, false);
            return go.transform;
        }
    }
}
