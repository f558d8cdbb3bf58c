/*
 * Factory of singleton instances. Its Init prepares the base map and then adds every instance from
 * the initializer under the key that instance reports.
 */
using System.Collections.Generic;


namespace BrataRen.Framework.Factory
{
    public class SingletonFactory : AbstractFactory<string, ISingletonInstance>
    {

        public SingletonFactory(IFactoryInitalizer<ISingletonInstance> i_initializer)
        {

            this.initializer = i_initializer;
            this.instanceFactory = true;
        }

        /// <summary>
        /// new hides the base Init rather than overriding it, so a call made through an
        /// AbstractFactory reference skips loading the initializer's data.
        /// </summary>
        new public bool Init(bool i_storeAsSingleton = false)
        {
            bool success= base.Init(i_storeAsSingleton);
            if (success)
            {

                List<ISingletonInstance> initializeInstances= initializer.GetAllData();

                //default version goes thru all the instance and prepares 
                foreach (ISingletonInstance currInstance in initializeInstances)
                {
                    Add(currInstance.GetSingletonKey(), currInstance);
                }

                return success;
            }

            return success;
        }

    }


}
