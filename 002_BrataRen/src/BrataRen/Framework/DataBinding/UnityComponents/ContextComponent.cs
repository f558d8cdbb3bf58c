/*
 * Marks part of the hierarchy with the id of a context in ContextManager. Bindings on this object
 * or below use its Context when no parent binding supplies one.
 */
using BrataRen.Framework.DataBinding.Core;
using BrataRen.Framework.DataBinding.Utils;
using UnityEngine;

namespace BrataRen.Framework.DataBinding.UnityComponents
{
    public class ContextComponent : MonoBehaviour
    {
        /// <summary>
        /// Id of the context object to be found in the ContextManager
        /// </summary>
        [Tooltip("Id of the context object to be found in the ContextManager")]
        public string targetContextId;

        private Core.Context internalContext;

        public Core.Context Context
        {
            get { return internalContext; }
            internal set { internalContext = value; }
        }

        private void Awake()
        {
      
            DBLogger.LogFormat("Attempting to register context with Id: {0}", targetContextId);
            // Looked up once; if the id is not registered yet, this stays null until
            // ContextManager.RefreshContextComponents sets it.
            internalContext = ContextManager.Inst[targetContextId];
        }

        public string GetTargetContextId()
        {
            return targetContextId;
        }

        public string GetContextName()
        {
            return internalContext.ContextId;
        }
    }
}
