/*
 * Records enabled entries in memory so a test can read the latest one with Peek, which gives null
 * when nothing is recorded, and reset with Clear.
 */
using System.Collections.Generic;

namespace BrataRen.Framework.Logger.Plugin {

   public class TestPlugin : IPlugin {

      List<LogFormatter> stack = new List<LogFormatter>();

      public void Write(LogFormatter i_logFormatter) {
         if (i_logFormatter.isEnabled) {
            stack.Add(i_logFormatter);
         }
      }

      public LogFormatter Peek() {

         LogFormatter logFormatter = null;

         if (stack.Count > 0) {
            logFormatter = stack[stack.Count - 1];
         }

         return logFormatter;
      }

      public void Clear() {
         stack.Clear();
      }
   }
}
