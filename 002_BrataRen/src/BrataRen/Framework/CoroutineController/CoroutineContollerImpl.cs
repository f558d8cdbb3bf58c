/*
 * Implements ICoroutineController by handing coroutines to SceneAttachment to start and stop them,
 * and returns the Coroutine handle that Stop later needs.
 */
using System.Collections;
using BrataRen.Framework.SceneAttach;
using UnityEngine;

namespace BrataRen.Framework.CoroutineController
{
    public class CoroutineContollerImpl : ICoroutineController
    {
        public CoroutineContollerImpl()
        {
        }

        public Coroutine Start(IEnumerator enumarator)
        {
            return SceneAttachment.AttachCoroutine(enumarator);
        }

        public void Stop(Coroutine coroutine)
        {
            SceneAttachment.KillCoroutine(coroutine);
        }
    }
}
