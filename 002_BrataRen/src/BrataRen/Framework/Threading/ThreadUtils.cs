/*
 * Starts an action on a new normal-priority thread, passing the action as the thread's start
 * argument, and returns the already started Thread.
 */
using System.Threading;
using System;
using UnityEngine;

namespace BrataRen.Framework.Threading
{
    public class ThreadUtils
    {
        public static Thread runOnThread(Action i_action)
        {
            Thread t = new Thread((action) =>
            {
                ((Action)action)();
            });

            t.Priority = System.Threading.ThreadPriority.Normal;
            t.Start(i_action);
            return t;
        }
    }
}
