/*
 * Records enabled entries in arrival order so tests can inspect the newest one with Peek and reset
 * with Clear; disabled entries are never stored.
 */
using System.Collections.Generic;

namespace BrataRen.Framework.Logger.Plugin
{
    public class TestPlugin : IPlugin
    {
#region Initializers

        public TestPlugin() { }
        #endregion Initializers

#region Public/Interface Methods

        public void Write(LogFormatter i_logFormatter)
        {
            if (i_logFormatter.isEnabled)
            {
                stack.Add(i_logFormatter);
            }
        }

        /// <summary>
        /// Peeks at the newest entry without removing it. It returns null when the list is empty.
        /// </summary>
        public LogFormatter Peek()
        {
            LogFormatter last = null;
            if (stack.Count > 0)
            {
                last = stack[stack.Count - 1];
            }
            return last;
        }

        public void Clear()
        {
            stack.Clear();
        }
        #endregion Public/interface Methods

#region Private/Internal Methods

        /// <summary>
        /// Used as a stack only by convention: entries are appended and Peek reads the last one,
        /// but nothing is ever popped.
        /// </summary>
        private List<LogFormatter> stack = new List<LogFormatter>();
        #endregion Private/Internal Methods
    }
}
