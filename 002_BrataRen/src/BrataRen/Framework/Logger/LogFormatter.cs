/*
 * Carries one log entry and turns it into display text. isEnabled combines the global enabled flag
 * with the category's switch for the entry's level.
 */
using System;
using System.Linq;

namespace BrataRen.Framework.Logger
{
    public class LogFormatter
    {

        public LogFormatter(Configuration i_configuration, DateTime i_timestamp, LogLevel i_logLevel, Category i_category, string i_message, string i_color = null)
        {
            configuration = i_configuration;
            timestamp = i_timestamp;
            logLevel = i_logLevel;
            category = i_category;
            message = i_message;
            color = i_color;
        }

        public Configuration configuration { get; internal set; }

        public DateTime timestamp { get; internal set; }

        public LogLevel logLevel { get; internal set; }

        public Category category { get; internal set; }

        public string message { get; internal set; }

        public string color { get; internal set; }

        public bool isEnabled
        {
            get
            {
                return configuration.enabled && category.IsEnabled(logLevel);
            }
        }

        public string BuildMessage()
        {
            string categoryFormat = string.Empty;
            if (!configuration.formatCategoryManually)
            {
                categoryFormat = "[" + category.GetName() + "] ";
            }

            // Custom entries are labelled as Debug.
            string logLevelDisplayValue = logLevel == LogLevel.Custom ? LogLevel.Debug.ToString() : logLevel.ToString();

            // The text is built from the inside out: level and category first, then the timestamp
            // in front, then the "[GG] " prefix. With timestamps off, an Info entry in category
            // Net reading "up" becomes "[GG] [Info] [Net] up".
            string result = String.Concat("[", logLevelDisplayValue, "] ", categoryFormat, message);

            if (configuration.timestamp)
            {
                result = String.Concat(String.Format(configuration.timestampFormat, timestamp), " ", result);
            }

            result = String.Concat("[GG] ", result);

            if (logLevel == LogLevel.Custom && !String.IsNullOrEmpty(color))
            {
                // Only Custom entries that have a colour get a rich-text color tag, and it wraps
                // the whole line.
                result = String.Concat("<color=", color, ">", result, "</color>");
            }

            return result;
        }
    }
}
