using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using BrataRen.Framework.DataBinding.Utils;

// This class takes a list of Paths and instantiates each one, setting a root path on each instance
namespace BrataRen.Framework.DataBinding.UnityComponents
{
    /// <summary>
    /// Builds one pooled list item per comma-separated root path under scrollContent.
    /// </summary>
    public class ListComponentBinding : ComponentBinding<ScrollRect, string>
    {
        public delegate void OnListItemsCreatedDelegate();

        public delegate void OnListItemsDestroyedDelegate();

        public ListItemComponentBinding prefab; // Item used to instantiate Lists
        public Transform scrollContent; // The scroll content container.

        public event OnListItemsCreatedDelegate OnListItemsCreatedEvent;

        public event OnListItemsDestroyedDelegate OnListItemsDestroyedEvent;

        private string oldValue;

        /// <summary>
        /// Items here are parented to scrollContent; items in inactivePool are detached and
        /// inactive.
        /// </summary>
        private List<ListItemComponentBinding> listItems = new List<ListItemComponentBinding>(); // The currently active list items

        private Queue<ListItemComponentBinding> inactivePool = new Queue<ListItemComponentBinding>();


        protected override void Awake()
        {
            base.Awake();
        }

        /// <summary>
        ///     Returns the list items objects 
        /// </summary>
        /// <returns></returns>
        public List<ListItemComponentBinding> GetCurrentListItems()
        {
            // A copy, so callers cannot change the internal list.
            return new List<ListItemComponentBinding>(listItems);
        }

        public List<T> GetCurrentListItems<T>()
        {
            var returnList = new List<T>();
            foreach (var listItem in listItems)
            {
                // Adds null where an item lacks a T.
                returnList.Add(listItem.GetComponent<T>());
            }
            return returnList;
        }

        /// <summary>
        /// Gets an available prefab from the pool or instantiates one
        /// </summary>
        /// <returns></returns>
        private ListItemComponentBinding GetItemPrefab()
        {
            // Reuses a pooled item before instantiating, so rebuilds do not grow the object count.
            if (this.inactivePool.Count > 0)
                return this.inactivePool.Dequeue();
            return Instantiate(prefab);
        }

        /// <summary>
        /// Returns an Instantiated prefab back to the pool
        /// </summary>
        /// <param name="item"></param>
        private void ReturnItemPrefab(ListItemComponentBinding item)
        {
            item.gameObject.SetActive(false);
            this.inactivePool.Enqueue(item);
        }


        /// <summary>
        ///  Creates List items from a comma separated string
        /// </summary>
        /// <param name="newValue">CSV string</param>
        private void CreateListObjects(string newValue)
        {
            // An empty value leaves the list cleared; it is kept as oldValue, so the same paths set
            // again build the list again.
            if (string.IsNullOrEmpty(newValue))
            {
                oldValue = newValue;
                return;
            }

            // Paths are not trimmed, so "a, b" gives the second path a leading space.
            string[] rootPaths = newValue.Split(',');
            foreach (string rootPath in rootPaths)
            {
                var listItemInstance = GetItemPrefab();

                var rootPathComponent = listItemInstance.GetComponent<RootPathComponent>();
                if (rootPathComponent == null)
                {
                    rootPathComponent = listItemInstance.gameObject.AddComponent<RootPathComponent>();
                }
                // The root path must be set, and the item placed under the list, before
                // RefreshChildPaths so child bindings resolve against it and the list's own root
                // paths (a pooled item's bindings resolve no more paths when they are shown).
                listItemInstance.transform.SetParent(scrollContent.transform);
                rootPathComponent.RootPath = rootPath;
                rootPathComponent.RefreshChildPaths();

                DBLogger.LogWarning("Root path set to: " + rootPathComponent.rootPath);

                listItems.Add(listItemInstance);
                // Reset after reparenting, since a pooled item may keep an old transform.
                listItemInstance.transform.localPosition = Vector3.zero;
                listItemInstance.transform.localScale = Vector3.one;
                listItemInstance.ComponentContext = context;
            }

            // Requires a LayoutGroup on scrollContent.
            scrollContent.GetComponent<LayoutGroup>().CalculateLayoutInputVertical();

            // Items are activated only after all are parented and the layout is recalculated.
            foreach (var listItem in listItems)
            {
                listItem.gameObject.SetActive(true);
            }

            // Listeners are told at end of frame, after layout has had a chance to run.
            StartCoroutine(SendItemsCreatedEvent());

            oldValue = newValue;
        }

        IEnumerator SendItemsCreatedEvent()
        {
            yield return new WaitForEndOfFrame();
            if (OnListItemsCreatedEvent != null)
                OnListItemsCreatedEvent();
        }

        /// <summary>
        /// Removes all children List item from the Scroll Content container.
        /// </summary>
        private void ClearListObjects()
        {
            foreach (var listItem in listItems)
            {
                // Detached before pooling so the layout group no longer counts it.
                listItem.transform.SetParent(null);
                ReturnItemPrefab(listItem);
            }
            listItems.Clear();

            if (OnListItemsDestroyedEvent != null)
                OnListItemsDestroyedEvent();
        }

        /// <summary>
        ///   Rebuilds the list of components when its value is changed
        /// </summary>
        /// <param name="newValue">A Comma separated string of paths</param>

        override protected void OnValueChanged(string newValue)
        {
            // Rebuild only on a real change; string.Compare treats null as less than any string.
            if (string.Compare(oldValue, newValue) != 0)
            {
                Debug.LogWarning("Creating list items: " + gameObject.name);
                ClearListObjects();
                CreateListObjects(newValue);
            }
        }
    }
}
