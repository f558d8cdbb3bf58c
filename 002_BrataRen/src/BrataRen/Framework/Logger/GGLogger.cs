/*
 * Lazily created singleton that hands out a new LogWriter on each call, tied to a cached Category,
 * the shared plugin container and the shared configuration. Filter rules given to SetFilterRule
 * are applied to every existing category and also remembered, so categories created later receive
 * the same rules in the same order. If no plugin is present when a writer is requested, a
 * PlatformNativeLoggerPlugin is added first.
 */
using UnityEngine;
using BrataRen.Framework.Logger.Plugin;
using System;
using System.Collections.Generic;
using System.Linq;

namespace BrataRen.Framework.Logger
{
    public class GGLogger
    {
        public static string DEFAULT_MOCK_LOG_COLOR = "#ff00ffff";

        private static GGLogger instance;
        private PluginContainer pluginContainer = new PluginContainer();
        private Configuration configuration = new Configuration();

        private List<string> rulesStartedToBegining = new List<string>();
        private Dictionary<string, Category> categories = new Dictionary<string, Category>();

        private GGLogger()
        {

        }

        public static LogWriter GetLogWriter(string i_category = "Global")
        {
            return GetInstance().GetWriterInstance(i_category);
        }

        /// <summary>
        /// Uses the type's short name as the category, or its namespace-qualified name when
        /// i_useFullClassname is true; the two names give two separate categories.
        /// </summary>
        public static LogWriter GetLogWriter(Type i_type, bool i_useFullClassname = false)
        {
            if (i_useFullClassname)
            {
                return GetInstance().GetWriterInstance(i_type.FullName);
            }
            else
            {
                return GetInstance().GetWriterInstance(i_type.Name);
            }
        }

        public static LogWriter GetLogWriter<T>(bool i_useFullClassname = false)
        {
            if (i_useFullClassname)
            {
                return GetInstance().GetWriterInstance(typeof(T).FullName);
            }
            else
            {
                return GetInstance().GetWriterInstance(typeof(T).Name);
            }
        }

        public static void SetFilterRule(string i_rule)
        {
            GetInstance().ApplyFilterRuleToCategories(i_rule);
        }

        public static PluginContainer GetPluginContainer()
        {
            return GetInstance().pluginContainer;
        }

        private LogWriter GetWriterInstance(string i_category)
        {
            if (!pluginContainer.HasPlugin())
            {
                pluginContainer.AddPlugin(new PlatformNativeLoggerPlugin());
            }
            return new LogWriter(CreateCategoryInstance(i_category), pluginContainer, configuration);
        }

        private Category CreateCategoryInstance(string i_category)
        {
            if (string.IsNullOrEmpty(i_category))
            {
                // Null or empty names throw, so every category has a usable key.
                throw new ArgumentException("Category cannot be empty or null.");
            }

            Category newCategory = null;

            if (!categories.ContainsKey(i_category))
            {
                newCategory = new Category(i_category);
                categories.Add(i_category, newCategory);

                // Whenever a category is registered, it should receive the filter rules accumulated so far.
                for (int i = rulesStartedToBegining.Count, j = 0; j < i; j++)
                {
                    newCategory.SetFilterRule(rulesStartedToBegining[j]);
                }
            }
            else
            {
                // An existing category is returned as it is, so writers for the same name share
                // one set of level switches.
                newCategory = categories[i_category];
            }

            return newCategory;
        }


        private void ApplyFilterRuleToCategories(string i_rule)
        {
            rulesStartedToBegining.Add(i_rule);

            // The count is read once before the loop, and ElementAt restarts enumeration on each
            // step.
            for (int i = categories.Count, j = 0; j < i; j++)
            {
                categories.ElementAt(j).Value.SetFilterRule(i_rule);
            }
        }

        private static GGLogger GetInstance()
        {
            if (instance == null)
            {
                instance = new GGLogger();
            }
            return instance;
        }
    }
}
