/*
 * Orders log severities from Verbose at zero upward, with Custom last.
 */
namespace BrataRen.Framework.Logger {
   public enum LogLevel {
      Verbose = 0,
      Debug,
      Info,
      Warning,
      Critical,
      Fatal,
      Custom
   }
}
