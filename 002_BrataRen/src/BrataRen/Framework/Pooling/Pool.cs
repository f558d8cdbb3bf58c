/*
 * Serializable pool of inactive clones of one prefab, parented under a generated holder object.
 * Init must run first to create that holder and pre-create size clones. GetPooledObject then
 * returns an inactive clone after activating it, and grows the list when every clone is in use. A
 * clone counts as free only while it is inactive, so callers return it by deactivating it.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BrataRen.Framework.Pooling
{
    [System.Serializable]
    public class Pool
    {
        #region Private/Internal Methods
        [SerializeField]
        private GameObject prefab;

        [SerializeField]
        private int size;
        
        private List<GameObject> pool = new List<GameObject>();
        
        private Transform parent;
        #endregion Private/Internal Methods

#region Public/Internal Instance Variables
        //poolning system'daki benzersiz id.
        public string Id;
        #endregion Public/Internal Instance Variables

#region Public/Interface Methods
        public void Init()
        {
            if (parent == null)
            {
                parent = new GameObject(prefab.name + "_pool").transform;
            }

            for (int i = 0; i < size; i++)
            {
                AddClone();
            }
        }
        
        public GameObject GetPooledObject()
        {
            for (int i = 0; i < pool.Count; i++)
            {
                // Unity's overloaded equality treats destroyed clones as null, so they are rebuilt
                // in place rather than skipped.
                if (pool[i] == null)
                {
                    pool[i] = CreateClone();
                }

                if (pool[i].activeSelf == false)
                {
                    pool[i].SetActive(true);
                    return pool[i];
                }
            }

            //Bütün herseyi aktif edilmis, biz halen aktif bisey istiyoruz.
            //büyüyoruz, cunku tanimlama haricinde size asla artmayacak.
            GameObject go = AddClone();
            // With size 3 and three active clones, a fourth request adds a fourth clone; the list
            // does not shrink until Cleanup.
            go.SetActive(true);
            return go;
        }

        private GameObject AddClone()
        {
            GameObject go = CreateClone(); 
            pool.Add(go);
            return go;
        }
        
        private GameObject CreateClone()
        {
            GameObject clone = GameObject.Instantiate(prefab, Vector3.zero, Quaternion.identity);
            clone.transform.SetParent(parent);
            clone.SetActive(false);
            return clone;
        }

        public void Cleanup()
        {
            foreach (var clone in pool)
            {
                GameObject.Destroy(clone);
            }
            // Throws if Init never ran, because parent is null; afterwards the destroyed holder
            // compares equal to null, so a later Init creates a new one.
            GameObject.Destroy(parent.gameObject);
            pool.Clear();
        }
        #endregion Public/Interface Methods
    }
}
