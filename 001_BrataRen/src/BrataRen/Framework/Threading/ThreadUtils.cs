/*
 * Runs an action on a newly started normal-priority thread, returning the thread so callers can
 * join it.
 */
using System.Threading;
using System;

namespace BrataRen.Framework.Threading {
   public class ThreadUtils {
      public ThreadUtils() {
      }

      public static Thread runOnThread(Action i_action) {
         var thread = new Thread((action) => ((Action)action)()) {
            Priority = ThreadPriority.Normal
         };
         thread.Start(i_action);
         return thread;
      }
   }
}
