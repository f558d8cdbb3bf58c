/*
 * ScriptableObject asset holding a configured list of pools. It initializes every pool on Start,
 * cleans every pool up on Destroy and serves requests by pool Id.
 */
using UnityEngine;
using BrataRen.Framework.Pooling;
using BrataRen.Framework.Services;

namespace BrataRen.Framework.Pooling
{
    [CreateAssetMenu(fileName = "PoolingSystem", menuName = "BrataRen/Pooling System")]
    public class PoolProvider : ScriptableObject, IProvider
    {
#region Private/Internal Methods

        [SerializeField]
        private Pool[] pools;
        #endregion Private/Internal Methods

#region Public/Interface Methods

        public void Awake()
        {
        }

        public void Start()
        {
            foreach(Pool pool in pools)
            {
                pool.Init();
            }
        }

        public void Destroy()
        {
            foreach(Pool pool in pools)
            {
                pool.Cleanup();
            }
        }

        public GameObject RequestGameObject(string requestId)
        {
            foreach (Pool pool in pools)
            {
                // Uses the first pool whose Id matches exactly, case-sensitive; no match returns
                // null, and a pool with a null Id throws here.
                if (pool.Id.Equals(requestId))
                {
                    return pool.GetPooledObject();
                }
            }
            
            return null;
        }
        #endregion Public/Interface Methods
    }
}
