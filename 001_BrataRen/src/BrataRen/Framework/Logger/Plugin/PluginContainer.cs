/*
 * Groups several plugins behind one IPlugin so that a writer can fan each entry out to all of them
 * in insertion order. At most one plugin of each exact runtime type is allowed. Lookups compare
 * exact types, so a subclass is not found when searching by its base type.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace BrataRen.Framework.Logger.Plugin {
   public class PluginContainer : IPlugin {

      private List<IPlugin> plugins = new List<IPlugin>();

      public void AddPlugin(IPlugin i_plugin) {
         // Duplicates are detected by type, not by instance, so a second instance of an
         // already-added class throws ArgumentException.
         if (HasPlugin(i_plugin.GetType())) {
            throw new ArgumentException("The plugin of " + i_plugin.GetType() + " is already added.");
         }
         plugins.Add(i_plugin);
      }

      public void RemovePlugin(IPlugin i_plugin) {
         if (plugins.Contains(i_plugin)) {
            plugins.Remove(i_plugin);
         }
      }

      public void ClearPlugins() {
         plugins.Clear();
      }

      public bool HasPlugin() {
         return plugins.Count > 0;
      }

      public bool HasPlugin<T>() {
         return HasPlugin(typeof(T));
      }

      public bool HasPlugin(Type i_type) {
         bool result = false;

         for (int i = 0, iLen = plugins.Count; i < iLen; i++) {
            if (plugins[i].GetType() == i_type) {
               result = true;
               break;
            }
         }

         return result;
      }

      /// <summary>
      /// Returns default(T), which is null for reference types, when no plugin has exactly type T.
      /// </summary>
      public T GetPlugin<T>() {
         T plugin = default(T);

         for (int i = 0, iLen = plugins.Count; i < iLen; i++) {
            if (plugins[i].GetType() == typeof(T)) {
               plugin = (T)(object)plugins[i];
               break;
            }
         }

         return plugin;
      }

      public IPlugin GetPlugin(Type i_type) {
         IPlugin plugin = null;

         for (int i = 0, iLen = plugins.Count; i < iLen; i++) {
            if (plugins[i].GetType() == i_type) {
               plugin = plugins[i];
               break;
            }
         }

         return plugin;
      }

      /// <summary>
      /// The container itself does no filtering; every entry goes to every plugin.
      /// </summary>
      public void Write(LogFormatter i_logFormatter) {
         for (int i = 0, iLen = plugins.Count; i < iLen; i++) {
            plugins.ElementAt(i).Write(i_logFormatter);
         }
      }
   }
}
