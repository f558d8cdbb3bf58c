/*
 * Keeps one process-wide store of named contexts, each a KeyValueContainer of string keys to
 * object values, reached through the singleton that GetInstance builds on first use. A context
 * must be created with CreateContext before PutData will store anything in it. Reads, removals and
 * checks on a missing context return null, do nothing or return false. Destroy drops the
 * singleton, so the next GetInstance starts again with an empty map.
 */
using System.Collections.Generic;
using BrataRen.Framework.Common;

namespace BrataRen.Framework.Context
{
	public class Context
	{
	#region Private Members

		/// <summary>
		/// Shared instance; null until the first GetInstance and again after Destroy.
		/// </summary>
		private static Context s_instance;

		private Dictionary<string, KeyValueContainer<string, object>> contextMap = null;

		private bool initialized = false;

	#endregion

	#region Constructor

		private Context()
		{
			contextMap = new Dictionary<string, KeyValueContainer<string, object>>();
		}

	#endregion

	#region Public Methods

		public static Context GetInstance()
		{
			 if (s_instance == null)
			 {
				s_instance = new Context();
				// Init runs right after construction, so initialized is already true when a caller
				// gets the instance; HasContext, PutData, RemoveData and ContainsData all do
				// nothing or return false while it is false.
				s_instance.Init();
			 }
			 return s_instance;
		}

		public static void Destroy()
		{
			if (s_instance != null)
			{
				s_instance = null;
			}
		}

		public void Init()
		{
			if (contextMap == null)
			{
				contextMap = new Dictionary<string, KeyValueContainer<string, object>>();
			}

			if (!initialized)
			{
				initialized = true;
			}

		}

		public bool IsInitialized()
		{
			return initialized;
		}

		public bool CreateContext(string i_contextKey)
		{
			return CreateContext(i_contextKey, false);
		}

		/// <summary>
		/// Null or empty keys are ignored, yet the result is true in every case. An existing
		/// context is kept unless i_forceOverrideFlag is set, in which case it is replaced by an
		/// empty container and its data is lost.
		/// </summary>
		public bool CreateContext(string i_contextKey, bool i_forceOverrideFlag)
		{
			if (contextMap == null)
			{
				contextMap = new Dictionary<string, KeyValueContainer<string, object>>();		
			}
			if (!string.IsNullOrEmpty(i_contextKey))
			{
				if (contextMap.ContainsKey(i_contextKey) == false)
				{
					contextMap.Add(i_contextKey, new KeyValueContainer<string, object>(i_contextKey));		
				}
				else if (i_forceOverrideFlag == true)
				{
					contextMap.Remove(i_contextKey);
					contextMap.Add(i_contextKey, new KeyValueContainer<string, object>(i_contextKey));		
				}
					
			}	
			return true;
		}

		public bool HasContext(string i_contextKey)
		{
			return (initialized && contextMap != null) && contextMap.ContainsKey(i_contextKey);
		}
		public object GetData(string i_contextKey, string i_dataKey)
		{
			object data = null;
			if (!string.IsNullOrEmpty(i_contextKey) && !string.IsNullOrEmpty(i_dataKey))
			{
				if (contextMap.ContainsKey(i_contextKey))
				{
					data = contextMap[i_contextKey].Get(i_dataKey);
				}
			}
			return data;
		}

		public bool PutData(string i_contextKey, string i_dataKey, object i_dataValue,bool i_updateIfExists = false)
		{
			bool stored = false;
			if (initialized)
			{
				if (!string.IsNullOrEmpty(i_contextKey) && !string.IsNullOrEmpty(i_dataKey))
				{
					// PutData never creates a context: a missing one leaves stored false.
					if (contextMap.ContainsKey(i_contextKey))
					{
						contextMap[i_contextKey].Put(i_dataKey, i_dataValue, i_updateIfExists);
						stored = true;
					}
				}
				else
				{
					stored = false;
				}
			}
			return stored;
		}

		public void RemoveData(string i_contextKey, string i_dataKey)
		{
			if (initialized && !string.IsNullOrEmpty(i_contextKey) && !string.IsNullOrEmpty(i_dataKey))
			{
				if (contextMap.ContainsKey(i_contextKey))
				{
					contextMap[i_contextKey].Remove(i_dataKey);
				}
			}
		}

		public bool ContainsData(string i_contextKey, string i_dataKey)
		{
			if (initialized && !string.IsNullOrEmpty(i_contextKey) && !string.IsNullOrEmpty(i_dataKey))
			{
				if (contextMap.ContainsKey(i_contextKey) && contextMap[i_contextKey].Contains(i_dataKey))
				{
					return true;
				}
			}
			return false;
		}
	#endregion
	}
}
