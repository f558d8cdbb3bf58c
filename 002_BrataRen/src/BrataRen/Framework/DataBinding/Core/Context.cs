/*
 * Holds a tree of DataNodes under one id and reads, writes and watches values in it by dotted
 * paths such as "player.stats.hp". Every lookup goes through Root.FindDataNode, which creates
 * missing nodes, so reading or listening on a new path adds empty nodes to the tree.
 * LoadObjectIntoContext copies the public fields of plain objects into this tree through SetValue,
 * and splits collections into numbered children.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using BrataRen.CityMerge.WorldArea;
using UnityEngine;

namespace BrataRen.Framework.DataBinding.Core
{
    [Serializable]
    public class Context
    {
        [SerializeField] private string contextId;

        [SerializeField] private DataNode root;

        public Context(string id)
        {
            contextId = id;
        }

        public string ContextId
        {
            get { return contextId; }
        }

        public DataNode Root
        {
            get
            {
                if (root == null)
                {
                    // The root is created on first access, so every path lookup has a root to
                    // start from.
                    root = new DataNode("context." + contextId, null);
                }

                return root;
            }
        }

        #region Public Functions

        public void Init()
        {
        }
        
        
        public DataNode GetDataNode(string path)
        {
            return Root.FindDataNode(path);
        }

        public virtual void SetValue(string path, object value, WorldType type = WorldType.First)
        {
            // The enum's default value leaves the path unchanged; any other value appends a dot
            // and the enum's name, e.g. "coins" with a member named X becomes "coins.X".
            path += type == default(WorldType) ? string.Empty : "." + type;
            DataNode node = Root.FindDataNode(path);
            if (node != null)
            {
                node.SetValue(value);
            }
        }

        public virtual T GetValue<T>(string path)
        {
            DataNode node = Root.FindDataNode(path);
            if (node == null)
            {
                return default(T);
            }

            // A newly created node holds null, so an unset path gives default(T).
            return node.GetValue<T>();
        }

        public virtual System.Object GetValue(string path)
        {
            return Root.FindDataNode(path).GetValue();
        }

        public virtual object RegisterListener(string path, Action<object> onValueChanged)
        {
            DataNode node = Root.FindDataNode(path);
            if (node == null)
            {
                Debug.LogError("Error: Can't bind listener as data object doesn't exist.");
                return null;
            }
            // The listener stays on the node's delegate for every later change; the current value
            // is returned so that the caller can start from it.
            node.OnValueChanged += onValueChanged; 
            return node.GetValue();
        }

        public virtual void DeregisterListener(string path, Action<object> onValueChange)
        {
            DataNode node = Root.FindDataNode(path);
            if (node == null)
            {
                Debug.LogError("Error: Can't unbind listener as data object doesn't exist.");
            }

            node.OnValueChanged -= onValueChange;
        }

        //Store custom .Net model classes in context
        public void LoadObjectsIntoContext(string path, object[] objects)
        {
            for (int i = 0; i < objects.Length; i++)
            {
                // Each object gets its index as a path segment, e.g. path "items" gives "items.0",
                // "items.1".
                LoadObjectIntoContext(path + "." + i, objects[i]);
            }
        }

        public void LoadObjectIntoContext(string path, object data)
        {
            Type type             = data.GetType();
            FieldInfo[] fieldInfo = type.GetFields();
            foreach (FieldInfo info in fieldInfo)
            {
                var value = info.GetValue(data);
                if (value != null)
                {
                    string fieldPath = path + "." + info.Name;
                    // Strings are enumerable but are stored whole. Other non-primitive enumerables
                    // become one child per item, e.g. field tags = {"a","b"} under "p" gives
                    // "p.tags.0" and "p.tags.1". Null fields are skipped, and nested objects are
                    // stored as single values, not walked.
                    if (value.GetType().IsPrimitive == false && value is IEnumerable && !(value is string))
                    {
                        //custom enumerable logic
                        StoreEnumerableInContext(fieldPath, value, info);
                    }
                    else
                    {
                        // regular field logic
                        StoreFieldInContext(fieldPath, value);
                    }
                }
            }
        }
        
        
        #endregion

        #region Private Functions

        private void StoreFieldInContext(string path, object data)
        {
            SetValue(path, data);
        }

        private void StoreEnumerableInContext(string path, object data, FieldInfo fieldInfo)
        {
            Debug.Log("şşşşş " + fieldInfo.Name);
            IEnumerable enumerableData = data as IEnumerable;
            int index = 0;
            foreach (object o in enumerableData)
            {
                //Itemleri contexte upsert et.
                StoreFieldInContext(path +  "." + index, o);
                index++;
            }
        }

        #endregion
    };
}
