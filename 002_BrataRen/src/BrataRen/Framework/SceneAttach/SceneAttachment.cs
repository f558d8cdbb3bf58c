/*
 * Every static member goes through Instance, which builds the GameObject and component on first
 * use. Later calls reuse that one object, so all coroutines and pause listeners share it, and
 * DontDestroyOnLoad keeps coroutines running across scene changes.
 */
using System;
using System.Collections;
using UnityEngine;

namespace BrataRen.Framework.SceneAttach
{
    /// <summary>
    /// A hidden object that lives across scene loads: it runs coroutines for plain classes and
    /// forwards OnApplicationPause to its listeners.
    /// </summary>
    public class SceneAttachment : MonoBehaviour
    {
        private static SceneAttachment instance;

        private event Action<bool> pauseListeners;

        private static SceneAttachment Instance
        {
            get
            {
                // Unity's == also reports a destroyed component as null, so a destroyed instance
                // is replaced by a new one without its old listeners.
                if (instance == null)
                {
                    var go = new GameObject("SceneAttachment");
                    DontDestroyOnLoad(go);
                    instance = go.AddComponent<SceneAttachment>();
                }
                return instance;
            }
        }

        public static Coroutine AttachCoroutine(IEnumerator routine)
        {
            return Instance.StartCoroutine(routine);
        }

        public static void KillCoroutine(Coroutine coroutine)
        {
            // A null handle is ignored instead of being passed to StopCoroutine.
            if (coroutine != null)
            {
                Instance.StopCoroutine(coroutine);
            }
        }

        public static void AddPauseListener(Action<bool> listener)
        {
            Instance.pauseListeners += listener;
        }

        public static void RemovePauseListener(Action<bool> listener)
        {
            Instance.pauseListeners -= listener;
        }

        private void OnApplicationPause(bool paused)
        {
            // The event is null while nobody listens.
            if (pauseListeners != null)
            {
                pauseListeners(paused);
            }
        }
    }
}
