using System.Collections;
using BrataRen.CityMerge.WorldArea;
using BrataRen.Framework.DataBinding.Core;
using BrataRen.Framework.DataBinding.Utils;
using UnityEngine;

namespace BrataRen.Framework.DataBinding.UnityComponents
{
	/// <summary>
	/// Base component binding behaviour that generates a BindingObject.
	/// </summary>
	public class ComponentBinding : MonoBehaviour
	{
		protected string origPath;
		/// <summary>
		/// The path serialized into the node as resolved from the heirarchy.
		/// </summary>
		public string path;		

		/// <summary>
		/// The index path "Root/Items/{0}/Text. This path is serialized and is only relevant when used inside an enumerable context.
		/// e.g. inside an Unity list of items
		/// </summary>
		public string indexPath;

		/// <summary>
		/// The actual context the value object will be associated within. Use this to override the context to bind to. 
		/// 
		/// </summary>
		protected Core.Context context;

		/// <summary>
		/// The binding object containing the actual value as resolved with the context below using contextPath.
		/// </summary>
		protected BindingObject bindingObject;

		/// <summary>
		/// Parent component that has a binding object. Could come from actual parent component or from context heirarchy.
		/// </summary>
		protected ComponentBinding parentComponent;

		//Internal variables
		protected string internalPath;
		protected bool originalPathSet;

		protected bool inited;

		/// <summary>
		/// The path after resolution of the path property from the node heirarchy.
		/// </summary>
		/// <value>The path.</value>
		public virtual string ContextPath
		{
			get { return internalPath; }
			set
			{
				// Null or empty values are ignored, so the path cannot be cleared here. Otherwise
				// the existing binding moves to the new path, and the component refreshes if it is
				// active.
				if (!string.IsNullOrEmpty(value))
				{
					internalPath = value;
					if (bindingObject != null)
					{
						bindingObject.SetPath(internalPath);
					}
					if (isActiveAndEnabled)
					{
						OnRefreshComponent();
					}
				}
			}
		}

		public Core.Context ComponentContext
		{
			get { return context; }
			set { context = value; }
		}

		protected virtual void Awake()
		{
			//put in a coroutine to allow other Awake functions to be called 
			//such as ContextComponent.Awake and DataComponent.Awake
			//before we try to inherit their data

			StartCoroutine(InitComponent());
		}

		/// <summary>
		/// Start launches InitComponent a second time. SetupBinding only creates the binding object
		/// while it is null, so the second pass keeps the first one.
		/// </summary>
		protected virtual void Start()
		{
			StartCoroutine(InitComponent());
		}

		protected IEnumerator InitComponent()
		{
			// we wait until the hierarchy is built before we try to resolve the path.
			while (transform.parent == null)
			{
				yield return new WaitForEndOfFrame();
			}
			
			// Resets internalPath to the raw path. RefreshPath then adds root prefixes, and the
			// context must be resolved before SetupBinding reads it.
			internalPath = path;

			ResolveContext();
			RefreshPath();
			SetupBinding();
			inited = true;
		}

		/// <summary>
		/// A binding object that already exists is kept, so at most one is created per component.
		/// </summary>
		protected void SetupBinding()
		{
			if (ComponentContext != null && bindingObject == null)
			{
				bindingObject = new BindingObject();
				bindingObject.Init(internalPath, ComponentContext);
			}
			else
			{
				DBLogger.LogWarningFormat("Warning: Can't create binding object as context is null.");
			}
		}

		protected virtual void OnDestroy()
		{

		}

		/// <summary>
		/// Looks for Context object in object heirarchy. If object is not found then sets it to null
		/// </summary>
		protected void ResolveContext()
		{
			if (ComponentContext == null)
			{
				// The search starts at the parent, since Unity's GetComponentInParent also checks
				// this object itself and would find this component.
				parentComponent = transform.parent.GetComponentInParent<ComponentBinding>();
				if (parentComponent != null && parentComponent.context != null)
				{
					ComponentContext = parentComponent.context;
					if (ComponentContext != null)
					{
						DBLogger.LogFormat("Found Context: {0} for component binding: {1} from parent: {2}", context.ContextId, name, name, parentComponent.name);
					}
				}
				if (ComponentContext == null)
				{
					ContextComponent contextComponent = transform.GetComponentInParent<ContextComponent>();
					if (contextComponent != null)
					{
						ComponentContext = contextComponent.Context;
					}
				}
				
				if (ComponentContext == null)
				{
					DBLogger.LogWarningFormat("Error: Unable to find context object in item: {0} ", gameObject.name);
				}
			}
		}

		public virtual void RefreshPath()
		{
			string fullPath = path;
			ResolvePath(transform, ref fullPath);
			ContextPath = fullPath;
			DBLogger.LogWarningFormat("Fully resolved path is: {0} {1}", ContextPath, gameObject.name);
		}

		/// <summary>
		/// Resolves the path by finding all parent paths and combining it to the node we are focusing on.
		/// ie. if node we are focusing on is Node3 and node2 has Node1,Node2 then path to node3 would be specified as Node1.Node2.Node3 
		/// 
		/// </summary>
		/// <param name="node">Node.</param>
		/// <param name="path">Path.</param>
		protected virtual void ResolvePath(Transform node, ref string path)
		{

			// Each ancestor with a RootPathComponent prefixes its rootPath, nearest first. For
			// example, "name" under "item" under "shop" becomes "shop.item.name".
			RootPathComponent rootPathComponent = node.GetComponent<RootPathComponent>();
			if (rootPathComponent != null && string.IsNullOrEmpty(rootPathComponent.rootPath) == false)
			{
				DBLogger.LogWarning("Setting path with root path: " + rootPathComponent.rootPath);
				// No dot is added when path is empty, so a bare root gives just its rootPath.
				path = path.Insert(0, rootPathComponent.rootPath + (path.Length > 0 ? "." : string.Empty));
			}
			if (node.parent != null)
			{
				ResolvePath(node.parent, ref path);
			}
		}

		protected virtual void OnRefreshComponent()
		{

		}
	}
}
