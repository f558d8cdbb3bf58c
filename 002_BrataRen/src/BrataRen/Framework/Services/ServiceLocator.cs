using System;
using System.Collections.Generic;

namespace BrataRen.Framework.Services
{
    /// <summary>
    /// Holds the providers by the type they are registered under. Boot runs Awake on all of them,
    /// then Start on all of them, so a provider may use another one in Start.
    /// </summary>
    public class ServiceLocator
    {
        private static ServiceLocator instance = new ServiceLocator(new Dictionary<Type, IProvider>());

        private Dictionary<Type, IProvider> services;

        public static ServiceLocator Instance
        {
            get { return instance; }
        }

        private ServiceLocator(Dictionary<Type, IProvider> services)
        {
            this.services = services;
        }

        public static void Boot(Dictionary<Type, IProvider> services)
        {
            instance = new ServiceLocator(services);
            foreach (IProvider provider in services.Values)
            {
                provider.Awake();
            }
            foreach (IProvider provider in services.Values)
            {
                provider.Start();
            }
        }

        /// <summary>
        /// Null for a type nobody registered.
        /// </summary>
        public T GetService<T>()
        {
            IProvider provider;
            if (services.TryGetValue(typeof(T), out provider))
            {
                return (T)provider;
            }
            return default(T);
        }
    }
}
