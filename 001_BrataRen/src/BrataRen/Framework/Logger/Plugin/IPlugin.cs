/*
 * Declares the single output step every log destination implements: receiving a formatted entry.
 */
namespace BrataRen.Framework.Logger.Plugin {
   public interface IPlugin {

      void Write(LogFormatter i_logFormatter);
   }
}
