/*
 * Binds a fixed category, output plugin and configuration so that callers can log with only a
 * level and a message. Each call stamps the current local time, wraps everything in a new
 * LogFormatter and hands it to the plugin. The per-level helpers all route through Log.
 */
using System;
using BrataRen.Framework.Logger.Plugin;

namespace BrataRen.Framework.Logger {

   public class LogWriter {

      private readonly Category category;
      private readonly IPlugin plugin;
      private readonly Configuration configuration;

      public LogWriter(Category category, IPlugin plugin, Configuration configuration) {
         this.category = category;
         this.plugin = plugin;
         this.configuration = configuration;
      }

      /// <summary>
      /// No filtering happens here; every call builds a formatter and passes it on, leaving any
      /// enablement check to the plugin.
      /// </summary>
      public void Log(LogLevel i_logLevel, string i_message, string i_color = null) {
         plugin.Write(new LogFormatter(configuration, DateTime.Now, i_logLevel, category, i_message, i_color));
      }

      public void Debug(string i_message) {
         Log(LogLevel.Debug, i_message);
      }

      public void Verbose(string i_message) {
         Log(LogLevel.Verbose, i_message);
      }

      public void Info(string i_message) {
         Log(LogLevel.Info, i_message);
      }

      public void Warning(string i_message) {
         Log(LogLevel.Warning, i_message);
      }

      public void Critical(string i_message) {
         Log(LogLevel.Critical, i_message);
      }

      public void Fatal(string i_message) {
         Log(LogLevel.Fatal, i_message);
      }
   }
}
