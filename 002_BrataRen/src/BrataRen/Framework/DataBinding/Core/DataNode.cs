/*
 * Forms a tree of named nodes addressed by dot-separated paths, where each node holds one value
 * and a change delegate. FindDataNode walks the path one segment at a time and creates any missing
 * child, so a lookup always reaches a node. SetValue notifies listeners only when a non-null value
 * differs from the stored one, and the typed getters convert the stored value when asked.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace BrataRen.Framework.DataBinding.Core
{
    public class DataNode
    {
        [SerializeField] private string nodeId;
        
        [SerializeField] private DataNode parent;
        
        public Action<System.Object> OnValueChanged;
        
        [SerializeField] private List<DataNode> children = new List<DataNode>();

        private Type typeInfo;

        private string pathSeparator = ".";

        private System.Object value;

        public DataNode(string nodeId, DataNode parent)
        {
            this.nodeId = nodeId;
            this.parent = parent;
        }

        public string NodeId
        {
            get { return nodeId; }
        }

        public void SetValue(object value)
        {
            // Null is ignored, so a node can never be cleared back to null, and setting an equal
            // value calls no listeners.
            if (!Equals(this.value, value) && value != null)
            {
                this.value = value;
                typeInfo = this.value.GetType();

                if (OnValueChanged != null)
                    OnValueChanged.Invoke(value);
            }
        }

        public System.Object GetValue()
        {
            return value;
        }

        public T GetValue<T>()
        {
            if (value is T) return (T)value;
            try
            {
                if (value == null) return default(T);
                // E.g. a stored string "42" read as int gives 42 through Convert.ChangeType; text
                // that cannot be parsed throws FormatException, which is not caught here.
                return (T)Convert.ChangeType(value, typeof(T));
            }
            catch (InvalidCastException e)
            {
                throw new InvalidCastException(string.Format("Can't cast value '{0}' of node '{1}' to type '{2}'", value, nodeId, typeof(T)));
            }
        }

        public System.Object GetValue(int index)
        {
            // Walks the enumerable to the given position. A non-enumerable value or an index past
            // the end gives null. A string counts as its characters, so "abc" at index 1 gives
            // 'b'.
            if (value is System.Collections.IEnumerable)
            {
                int count = 0;
                System.Collections.IEnumerable enumerable = value as System.Collections.IEnumerable;
                foreach (var item in enumerable)
                {
                    if (count == index)
                    {
                        return item;
                    }

                    count++;
                }
            }

            return null;
        }

        /// <summary>
        /// Finds and returns the data node at the specified path. If DataNode does not exist then it is created on demand.
        /// </summary>
        /// <returns>The data node.</returns>
        /// <param name="path">Path.</param>
        public DataNode FindDataNode(string path)
        {
            // Splits at the first separator only: "a.b.c" looks up child "a" and then resolves
            // "b.c" from it. Empty segments, as in "a..b", create children with an empty id.
            int separatorIndex = path.IndexOf(pathSeparator);
            string nodeId = path;
            string newPath = string.Empty;
            if (separatorIndex >= 0)
            {
                nodeId = path.Substring(0, separatorIndex);
                newPath = path.Substring(separatorIndex + 1);
            }
            DataNode node = GetChildNode(nodeId);

            if (node == null)
            {
                return null;
            }
            return string.IsNullOrEmpty(newPath) ? node : node.FindDataNode(newPath);
        }

        #region Private Functions

        private DataNode GetChildNode(string childId)
        {
            DataNode foundNode = null;
            for (int i = 0; i < children.Count; i++)
            {
                DataNode node = children[i];
                if (node.NodeId == childId)
                {
                    foundNode = node;
                    break;
                }
            }
            if (foundNode == null)
            {
                return CreateChild(childId);
            }
            return foundNode;
        }

        private DataNode CreateChild(string childId)
        {
            DataNode child = new DataNode(childId, this);
            children.Add(child);
            return child;
        }

#endregion
    };
}
