/*
 * Base key-to-value store for factories. Init must run first: until then Add and Remove do
 * nothing, Get returns the default value and Contains returns false. With storeAsSingleton set,
 * the first value added for a key is kept and later adds for that key are ignored. Otherwise every
 * add is passed to Put.
 */
using System.Collections.Generic;
using BrataRen.Framework.Common;
using UnityEngine;


namespace BrataRen.Framework.Factory
{

    /// <summary>
    /// Child Factory implementations can optionally extend this to provide a base for a Singleton or Instance factory.
    /// </summary>
    /// <typeparam name="K"></typeparam>
    /// <typeparam name="V"></typeparam>
    public abstract class AbstractFactory<K, V> : IFactory
    {
        private KeyValueContainer<K, V> factoryDataMap = null;
        protected bool initialized = false;
        /// <summary>
        /// Fixed by Init; decides whether Add keeps only the first value for a key.
        /// </summary>
        private bool storeAsSingleton = false;
        protected bool instanceFactory = false;
        /// <summary>
        /// Set by subclasses such as SingletonFactory, which reads all of its data from it in Init.
        /// </summary>
        protected IFactoryInitalizer<V> initializer;

        protected AbstractFactory()
        {

        }

        public virtual bool Init(bool i_storeAsSingleton = false)
        {
            factoryDataMap = new KeyValueContainer<K, V>();
            initialized = true;
            storeAsSingleton = i_storeAsSingleton;
            return initialized;
        }

        public void Add(K i_objectKey, V i_objectValue)
        {
            if (initialized)
            {
                if (!storeAsSingleton)
                {
                    factoryDataMap.Put(i_objectKey, i_objectValue, false);
                }
                //if storing as singleton then first check if we have this key already
                else if (!factoryDataMap.Contains(i_objectKey))
                {
                    factoryDataMap.Put(i_objectKey, i_objectValue, false);
                }
            }
        }

        public bool IsInitialized()
        {
            return initialized;
        }

        public V Get(K i_objectKey)
        {
            if (initialized)
            {
                return factoryDataMap.Get(i_objectKey);
            }
            return default(V);
        }

        public void Remove(K i_objectKey)
        {
            if (initialized)
            {
                factoryDataMap.Remove(i_objectKey);
            }
        }

        public bool Contains(K i_objectKey)
        {
            // A null key returns false before the map is consulted.
            if (!initialized || (i_objectKey == null))
            {
                return false;
            }
            return factoryDataMap.Contains(i_objectKey);
        }

        /// <summary>
        /// Releases nothing and always reports true.
        /// </summary>
        public bool Destroy()
        {
            return true;
        }

        /// <summary>
        /// Needs Init to have run, because the map is only created there.
        /// </summary>
        public int Count()
        {
            return factoryDataMap.Count();
        }

    }

}
