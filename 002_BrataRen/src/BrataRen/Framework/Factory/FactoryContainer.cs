/*
 * Process-wide registry of factories keyed by string, held in one static dictionary. Register
 * stores a factory under a non-empty key and replaces an existing entry unless overriding is
 * turned off. Get returns null for unknown keys. The Remove overloads drop entries and can call
 * Destroy on the factory first, and Clear removes every key.
 */
using System.Collections.Generic;
using BrataRen.Framework.Logger;

namespace BrataRen.Framework.Factory
{
    /// <summary>
    /// Top level singleton container that holds references to running factory implementations used in a project
    /// </summary>
    public class FactoryContainer
    {
        private static Dictionary<string, IFactory> factoryMap;

        static FactoryContainer()
        {
            factoryMap = new Dictionary<string, IFactory>();
        }

        /// <summary>
        /// Private, so the type is used only through its static members.
        /// </summary>
        private FactoryContainer()
        {
            factoryMap = new Dictionary<string, IFactory>();
        }

        //default version overrides an existing registration
        public static bool Register(string i_factoryKey, IFactory i_factoryToRegister)
        {
            return Register(i_factoryKey, i_factoryToRegister, true);
        }

      
        public static bool Register(string i_factoryKey, IFactory i_factoryToRegister, bool i_override)
        {
            bool successfulRegister = false;

            // Create factory map instance if not there yet
            if (factoryMap == null)
            {
                factoryMap = new Dictionary<string, IFactory>();
            }

            // A null or empty key or a null factory registers nothing and returns false.
            if (i_factoryKey != null && i_factoryKey.Length > 0 && i_factoryToRegister != null)
            {
                // Registering key "ui" twice with i_override false keeps the first factory and
                // returns false the second time.
                if (i_override || !factoryMap.ContainsKey(i_factoryKey))
                {
                    factoryMap[i_factoryKey] = i_factoryToRegister;
                    successfulRegister = true;
                }
                else
                {
                    //already have this factory registered and we DON'T want to override it
                }
            }
            else
            {
                //don't have the proper args to register
            }
            return successfulRegister;
        }


        public static IFactory Get(string i_factoryKey)
        {
            if (factoryMap == null || i_factoryKey == null || !factoryMap.ContainsKey(i_factoryKey))
            {
                return null;
            }
            return factoryMap[i_factoryKey];
        }

       
        public static IFactory Remove(string i_factoryKey)
        {
            // The indexer throws KeyNotFoundException for an unknown key before anything is
            // removed.
            IFactory factoryToRemove= factoryMap[i_factoryKey];
            Remove( i_factoryKey, false);
            return factoryToRemove;
        }

        /// <summary>
        /// True when the entry was there and is removed.
        /// </summary>
        public static bool Remove(string i_factoryKey, bool i_destroyFactory)
        {
            bool success = false;
            if (factoryMap != null && i_factoryKey != null)
            {
                if (i_destroyFactory)
                {
                    // With i_destroyFactory set, the key must exist, or the indexer throws before
                    // Destroy runs.
                    IFactory factoryToDestory = factoryMap[i_factoryKey];
                    factoryToDestory.Destroy();
                }
                // Dictionary.Remove returns false when the key was absent, and that becomes the
                // result.
                success = factoryMap.Remove(i_factoryKey);
            }
            return success;
        }

        public static void Clear()
        {
            if (factoryMap != null)
            {
                // The keys are copied first because removing entries while enumerating the
                // dictionary would invalidate the enumerator.
                List<string> keys = new List<string>(factoryMap.Keys);
                foreach (string key in keys)
                {
                    // The single-argument Remove passes false, so cleared factories are not
                    // destroyed.
                    Remove(key);
                }
            }
        }

        public static int Size()
        {
            if (factoryMap != null)
            {
                return factoryMap.Count;
            }
            return 0;
        }


    }


}
