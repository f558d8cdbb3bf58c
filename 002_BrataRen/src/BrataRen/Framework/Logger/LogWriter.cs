/*
 * Binds one category, one output plugin and one configuration so callers can log by level without
 * passing them each time. Every call, at any level, builds a fresh LogFormatter stamped with the
 * local DateTime.Now and hands it straight to the plugin. No filtering happens here, so plugins
 * such as PlatformNativeLoggerPlugin decide whether an entry is written.
 */
using BrataRen.Framework.Logger.Plugin;
using System;

namespace BrataRen.Framework.Logger
{
    public class LogWriter
    {
#region Initializers

        public LogWriter(Category category, IPlugin plugin, Configuration configuration)
        {
            this.category = category;
            this.plugin = plugin;
            this.configuration = configuration;
        }
        #endregion Initializers

#region Public/Interface Methods
        
        /// <summary>
        /// i_color defaults to null and is passed to the formatter unchanged; the level helpers
        /// below never set it, so only direct Log calls can supply a color.
        /// </summary>
        public void Log(LogLevel i_logLevel, string i_message, string i_color = null)
        {
            plugin.Write(new LogFormatter(configuration, DateTime.Now, i_logLevel, category, i_message, i_color));
        }

        public void Debug(string i_message)
        {
            Log(LogLevel.Debug, i_message);
        }

        public void Verbose(string i_message)
        {
            Log(LogLevel.Verbose, i_message);
        }

        public void Info(string i_message)
        {
            Log(LogLevel.Info, i_message);
        }

        public void Warning(string i_message)
        {
            Log(LogLevel.Warning, i_message);
        }

        public void Critical(string i_message)
        {
            Log(LogLevel.Critical, i_message);
        }

        public void Fatal(string i_message)
        {
            Log(LogLevel.Fatal, i_message);
        }
        #endregion Public/Interface Methods

#region Private/Internal Methods

        private readonly Category category;
        private readonly IPlugin plugin;
        private readonly Configuration configuration;
        #endregion Private/Internal Methods
    }
}
