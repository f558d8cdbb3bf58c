/*
 * Lets plain classes start and stop Unity coroutines through an injected runner.
 */
using System.Collections;
using UnityEngine;

namespace BrataRen.Framework.CoroutineController
{
    public interface ICoroutineController
    {
        Coroutine Start(IEnumerator enumarator);

        void Stop(Coroutine coroutine);
    }
}
