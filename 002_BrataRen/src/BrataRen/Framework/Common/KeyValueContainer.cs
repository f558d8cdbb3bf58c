using System;
using System.Collections.Generic;


namespace BrataRen.Framework.Common {


    /**
      <summary> Simple HashMap Container Class!</summary>
      <variable name = "ContainerKey">Container's name</variable> //hashmap name or identifier key
      <variable name = "dataMap">data HashMap</variable> //actual hashmap!
      <function name = "Get">This method fetches a specific data from container</function>
	      <param name = "i_key">finds data via key i_key. Returns fetched result only if it exists
      Just like an HashMap.get()</param>
      <function name = "Put">This method adds a new data to container</function>
	      <param name = "i_key">target data key</param>
	      <param name = "i_value">target data</param>
	      <param name = "i_updateIfExists">if data.get(key) is not empty, this flag decides whether
      it should overrite target data with new value or not (defalult value is false)</param>
      <function name ="Remove">Removes a data from target container via key</function>
      <function name ="Contains">Check container for target key availiability</function>
      <function name ="Clear">For Clearing the container</function>

      */

    public class KeyValueContainer<K, V> {

        /// <summary>
        /// ContainerKey only names the container and plays no part in lookups.
        /// </summary>
        private K containerKey = default(K);
        Dictionary<K, DataObject<K, V>> dataMap = new Dictionary<K,DataObject<K,V>> ();

        public KeyValueContainer () { }
        public KeyValueContainer(K i_containerKey) { ContainerKey = i_containerKey; }
        public K ContainerKey {
            get { return containerKey; }
            set { containerKey = value; }
        }

        //Returns V of HashMap with provided K
        public V Get (K i_key)
        {
            if (dataMap != null && dataMap.ContainsKey (i_key))
            {
                // A missing key and a stored default value both return default(V). Use Contains to
                // tell them apart.
                return dataMap[i_key].Value;
            }
            else
            {
                return default(V);
            }
        }
        //Put a new data pair to HashMap
        public void Put(K i_key, V i_value, bool i_updateIfExists = false)
        {
            if (dataMap == null)
            {
                dataMap = new Dictionary<K, DataObject<K, V>>();
            }

            // A null key is ignored without error. An existing key keeps its value unless
            // i_updateIfExists is true.
            if (i_key != null)
            {

                if (!dataMap.ContainsKey(i_key))  //Add new
                {
                    dataMap[i_key] = new DataObject<K, V>(i_key, i_value);
                }
                else if (i_updateIfExists) //modify old
                {
                    // Updates the wrapper in place, and the stored key is unchanged.
                    dataMap[i_key].Value = i_value;
                }
            }

        }


        //Removes a data determined by provided K
        public void Remove (K i_key)
		{
			// Removing a missing or null key does nothing.
			if (dataMap != null && i_key != null && dataMap.ContainsKey (i_key))
            dataMap.Remove(i_key);
		}

		//Check for a K data pair 
		public Boolean Contains (K i_key)
		{
			Boolean result = false;
			if (dataMap != null && i_key != null && dataMap.ContainsKey (i_key))
				return true;
		return result;
		}

		//clears all
		public void Clear ()
        {
            dataMap.Clear();
        }

		public int Count() { return dataMap.Count; }

        /// <summary>
        /// Wraps each pair so that updates change Value without re-inserting into the dictionary.
        /// </summary>
        private class DataObject<KDO, VDO>
	{
	//KDO keyType, VDO valueType
		private KDO key;
		private VDO value;

		public DataObject (KDO i_key, VDO i_value)
		{
			key = i_key;
			value = i_value;
		}
		public KDO Key
		{
			get { return key; }
			set { key = value; }
		}

		public VDO Value
		{
			get { return value; }
			set { this.value = value; }
		}

	}

}

}
