using System.Collections.Generic;
using UnityEngine;

// Client component, created at run time by the ListComponent
namespace BrataRen.Framework.DataBinding.UnityComponents
{
    /// <summary>
    /// Applies a root path for all child databinding components.
    /// </summary>
    public class RootPathComponent : MonoBehaviour
    {
        public string rootPath = string.Empty;

        private List<ComponentBinding> components;

        /// <summary>
        /// Setter only; rootPath is read through the public field.
        /// </summary>
        public string RootPath
        {
            set
            {
                rootPath = value;

            }
        }

        private void Start()
        {
            // Inactive children are excluded here, unlike in RefreshChildPaths.
            components = new List<ComponentBinding>(transform.GetComponentsInChildren<ComponentBinding>());
        }

        public void RefreshChildPaths()
        {
            // Includes inactive children, since pooled list items are refreshed before they are
            // activated.
            components = new List<ComponentBinding>(transform.GetComponentsInChildren<ComponentBinding>(true));

            foreach (var item in components)
            {
                // This component should be #1 in the heirarchy
                if (item == this)
                    continue;

                // Each child binding recomputes its path against the new root.
                item.RefreshPath();
            }
        }

    }
}
