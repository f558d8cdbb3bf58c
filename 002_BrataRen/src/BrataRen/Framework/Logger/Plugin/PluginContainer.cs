/*
 * Holds an ordered list of plugins and acts as a single plugin that passes each entry to all of
 * them in insertion order. Plugins are identified by exact runtime type: at most one per type can
 * be added. Lookups compare GetType() for equality, so a derived plugin is not found when asking
 * for its base type or an interface.
 */
using System.Collections.Generic;
using System.Linq;
using System;

namespace BrataRen.Framework.Logger.Plugin
{
    public class PluginContainer : IPlugin
    {
#region Initializers

        public PluginContainer() { }
        #endregion Initializers

#region Public/Interface Methods

        public void AddPlugin(IPlugin i_plugin)
        {
            // A null plugin throws a NullReferenceException at GetType; a second plugin of the
            // same concrete type throws ArgumentException even if it is a different instance.
            if (HasPlugin(i_plugin.GetType()))
            {
                throw new ArgumentException("The plugin of " + i_plugin.GetType() + " is already added.");
            }
            plugins.Add(i_plugin);
        }

        public void RemovePlugin(IPlugin i_plugin)
        {
            // Removing a plugin that was never added does nothing.
            if (plugins.Contains(i_plugin))
            {
                plugins.Remove(i_plugin);
            }
        }

        public void ClearPlugins()
        {
            plugins.Clear();
        }

        public bool HasPlugin()
        {
            return plugins.Count > 0;
        }

        public bool HasPlugin<T>()
        {
            return HasPlugin(typeof(T));
        }

        public bool HasPlugin(Type i_type)
        {
            bool has = false;
            for (int i = 0, length = plugins.Count; i < length; ++i)
            {
                if (plugins[i].GetType() != i_type)
                {
                    continue;
                }

                has = true;
                break;
            }

            return has;
        }

        /// <summary>
        /// Returns default(T), which is null for reference types, when no plugin's type equals T
        /// exactly.
        /// </summary>
        public T GetPlugin<T>()
        {
            T plugin = default(T);
            for (int i = 0, length = plugins.Count; i < length; ++i)
            {
                if (plugins[i].GetType() != typeof(T))
                {
                    continue;
                }

                plugin = (T)plugins[i];
                break;
            }
            return plugin;
        }

        public IPlugin GetPlugin(Type i_type)
        {
            IPlugin plugin = null;
            for (int i = 0, length = plugins.Count; i < length; ++i)
            {
                if (plugins[i].GetType() != i_type)
                {
                    continue;
                }

                plugin = plugins[i];
                break;
            }

            return plugin;
        }

        public void Write(LogFormatter i_logFormatter)
        {
            // The count is read once before the loop, so the list must not shrink while entries
            // are being written.
            for (int i = 0, length = plugins.Count; i < length; ++i)
            {
                plugins.ElementAt(i).Write(i_logFormatter);
            }
        }
        #endregion Public/Interface Methods

#region Private/Internal Methods

        private List<IPlugin> plugins = new List<IPlugin>();
        #endregion Private/Internal Methods
    }
}
