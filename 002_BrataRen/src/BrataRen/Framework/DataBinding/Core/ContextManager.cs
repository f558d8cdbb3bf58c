/*
 * Keeps a registry of DataBinding contexts by id behind the Inst singleton, which is created on
 * first use. Scripts register contexts here, and each ContextComponent looks its context up once
 * in Awake. RefreshContextComponents later fills in any component whose lookup found nothing
 * because its context was registered after it woke.
 */
using System.Collections.Generic;
using BrataRen.Framework.DataBinding.Utils;
using BrataRen.Framework.DataBinding.UnityComponents;
using UnityEngine;

namespace BrataRen.Framework.DataBinding.Core
{
    public class ContextManager
	{
		Dictionary<string, Context> registeredContexts = new Dictionary<string, Context>();

		private static ContextManager contextManager;

		public Context this[string id]
		{
			get
			{
				// Unknown ids give null rather than throwing; a null id still throws from the
				// dictionary.
				if (registeredContexts.ContainsKey(id)==false)
				{
					return null;
				}
				return registeredContexts[id];
			}
		}

        public static ContextManager Inst
        {
            get 
            {
                if( contextManager == null )
                {
                    contextManager = new ContextManager();
                }
                
                return contextManager; 
            }
        }

        public void RefreshContextComponents()
		{
			// FindObjectsOfType returns components on active objects only, so inactive ones are
			// not filled in.
			ContextComponent[] contextComponentArray = GameObject.FindObjectsOfType<ContextComponent>();
			foreach(ContextComponent contextComponent in contextComponentArray)
			{
				if(contextComponent.Context == null)
				{
					Context foundContext = this[contextComponent.GetTargetContextId()];
					if (foundContext != null)
					{
						DBLogger.LogFormat("Found and registered context with name: {0} in ContextManager", contextComponent.GetTargetContextId() );
						contextComponent.Context = foundContext;
					}
				}
			}
		}

		#region Public functions

		/// <summary>
		/// Registers context. Can be used by any script to dynamically register itself for data binding.
		/// </summary>
		/// <returns><c>true</c>, if context was registered, <c>false</c> otherwise.</returns>
		/// <param name="context">Context.</param>
		public bool RegisterContext(Context context)
		{
			
			// The first context registered under an id wins; a duplicate is refused with a warning
			// and false.
			if (registeredContexts.ContainsKey(context.ContextId))
			{
				//have registered before.
				DBLogger.LogWarning(string.Format("Warning: Context with id: {0} has already been registered.", context.ContextId));
				return false;
			}
			
			registeredContexts.Add(context.ContextId, context);
			return true;
		}

		public bool DeregisterContext(string id)
		{
			if (registeredContexts.ContainsKey(id) == false)
			{
				DBLogger.LogWarning(string.Format("Warning: Context with id: {0} has not been registered.", id));
				return false;
			}
			registeredContexts.Remove(id);

			return true;
		}

		#endregion
	}
}
