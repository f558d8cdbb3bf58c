/*
 * Holds an on/off switch for each log level of one named logging category, and every level starts
 * enabled except Verbose. SetFilterRule asks LoggerRuleProcessor which levels a rule changes for
 * this category. It applies each change and reports whether anything matched.
 */
using BrataRen.Framework.DataBinding.UnityComponents;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace BrataRen.Framework.Logger
{
    public class Category
    {
        private readonly string category;
		private Dictionary<LogLevel, bool> activityStates = new Dictionary<LogLevel, bool>()
		{
			{ LogLevel.Verbose, false },
			{ LogLevel.Debug, true },
			{ LogLevel.Info, true },
			{ LogLevel.Warning, true },
			{ LogLevel.Critical, true },
			{ LogLevel.Fatal, true },
            { LogLevel.Custom, true }
		};

		public Category(string i_category)
        {
            category = i_category;
        }

        public string GetName()
        {
            return category;
        }

        public bool IsEnabled(LogLevel i_logLevel)
        {
            // Looks the level up in activityStates, so a level missing from the initial table
            // would throw KeyNotFoundException.
            return activityStates[i_logLevel];
        }

        public void SetEnabled(LogLevel i_logLevel, bool i_activityState)
        {
            // Assigning through the indexer also adds a level that is not yet in the table.
            activityStates[i_logLevel] = i_activityState;
        }

        /// <summary>
        /// Filter rule has a general mask {LogLevel}:{ENABLE|DISABLE} or {Category}:{LogLevel}:{ENABLE|DISABLE}. Examples:
        /// + debug={ENABLE|DISABLE}
        /// + debug=DISABLE
        /// + EngineCategory:warning=DISABLE
        /// + MyClassName:custom=ENABLE
        /// + MyClassName:info=DISABLE
        /// + MyClassName:verbose=ENABLE
        /// </summary>
        /// <param name="i_rule"></param>
        /// <returns></returns>
        public bool SetFilterRule(string i_rule)
        {
            var logLevelDictionary = LoggerRuleProcessor.GetAffectedLogLevelsByRule(i_rule, category);
            var dictionarySize = logLevelDictionary.Count;
            // An empty result from the rule processor leaves every level as it was and returns
            // false.
            if (dictionarySize > 0)
            {
                for (int i = 0; i < dictionarySize; i++)
                {
                    // ElementAt walks the dictionary from its start on each call; each applied
                    // change is also written to the Unity console.
                    SetEnabled(logLevelDictionary.ElementAt(i).Key, logLevelDictionary.ElementAt(i).Value);

                    Debug.Log("[Category] Setting Log Level: " + logLevelDictionary.ElementAt(i).Key + " -> " + (logLevelDictionary.ElementAt(i).Value ? "YES":"NO"));
                }
                return true;
            }
            else
            {
                return false;
            }
        }

        public override string ToString()
        {
            return category;
        }
    }

}
