using System;
using System.Collections;
using BrataRen.CityMerge.WorldArea;
using BrataRen.Framework.DataBinding.Utils;
using UnityEngine;

namespace BrataRen.Framework.DataBinding.UnityComponents
{
    /// <summary>
    /// Component binding with both a target component type and a data type.
    /// </summary>
    /// <typeparam name="TComponent">The unity type you will be binding to</typeparam>
    /// <typeparam name="TData">The value type you will be setting on the unity component</typeparam>
    public abstract class ComponentBinding<TComponent, TData> : ComponentBinding
    {
        /// <summary>
        /// Reference to the component whose components we will modify
        /// </summary>
        protected TComponent component;

        /// <summary>
        /// Called when the value changes
        /// </summary>
        /// <param name="value">New value</param>
        protected abstract void OnValueChanged(TData value);

        /// <summary>
        /// base.Awake only starts the init coroutine, so internalPath is usually still empty here
        /// and the ContextPath setter ignores it.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();
            //Bind to the component of this game object.
            component = GetComponent<TComponent>();
            
            ContextPath = internalPath;
        }

        /// <summary>
        /// Load data from string path. This is virtual so that it can be overriden by specific component bindings.
        /// </summary>
        /// <returns>The processed TData result</returns>
        /// <param name="path">The value to be processed</param>
        protected virtual TData LoadResource(string path)
        {
            return default(TData);
        }
        
        protected virtual TData LoadResource(Sprite sprite)
        {
            return default(TData);
        }

        /// <summary>
        /// Processes the value. 
        /// There are cases where we want to process the value 
        /// e.g. @ indicates a resource to be loaded from a value.
        /// </summary>
        /// <param name="newValue">New value.</param>
        protected virtual bool ProcessValueString(string newValue)
        {
            // A string starting with '@' is replaced in the context by LoadResource of the rest,
            // so "@icons/gold" loads "icons/gold". Returning true stops further handling, because
            // the stored result raises a new change.
            if (string.IsNullOrEmpty(newValue)) return false;

            DBLogger.LogFormat("Processing resource link string: {0} in Context from component {1}", newValue, name);
            if (newValue[0] == '@')
            {
                context.SetValue(internalPath, LoadResource(newValue.Substring(1)), WorldType.First);
                DBLogger.LogFormat("Processing resource link string: {0} in Context", newValue);
                return true;
            }
            return false;
        }

        /// <summary>
        /// The sprite is passed through LoadResource, written back to the context and applied
        /// directly.
        /// </summary>
        protected virtual bool ProcessValueSprite(Sprite newValue)
        {
            if (newValue == null) return false;

            DBLogger.LogFormat("Processing resource link string: {0} in Context from component {1}", newValue, name);
            
            Debug.Log("23232331"+internalPath);
            
            TData data = LoadResource(newValue);
            context.SetValue(internalPath, data, WorldType.First);
            
            OnValueChanged(data);
            
            return true;
        }

        /// <summary>
        /// Handling order is '@' strings, then sprites, then indexed lookup, then plain conversion.
        /// </summary>
        protected virtual void OnBindingValueChangedEvent(object newValue)
        {
            string stringValue = newValue as string;
            if (stringValue != null && ProcessValueString(stringValue)) return;

            Sprite sprite = newValue as Sprite;
            if (sprite != null && ProcessValueSprite(sprite)) return;
            
            // indexPath is a format string, so value 3 with "items.{0}.name" reads "items.3.name".
            // Values other than string or int leave targetPath empty.
            if (!string.IsNullOrEmpty(indexPath))
            {
                string targetPath = string.Empty;
                if (newValue is string)
                {
                    targetPath = string.Format(indexPath, newValue as string);
                }
                else if (newValue is int)
                {
                    targetPath = string.Format(indexPath, (int) newValue);
                }

                TData value = context.GetValue<TData>(targetPath);
                OnValueChanged(value);
            }
            else
            {
                // Convert the value 
                TData value = (newValue is TData) ? (TData) newValue : bindingObject.GetValue<TData>();
                OnValueChanged(value);
            }
        }

        /// <summary>
        /// Both routines wait until InitComponent has created the binding object. Registering also
        /// delivers the current value, so OnValueChanged can run twice on enable.
        /// </summary>
        protected virtual void OnEnable()
        {
            StartCoroutine(RegisterBindingObjectListener());
            StartCoroutine(OnRefreshComponentRoutine());
        }

        /// <summary>
        /// The listener is removed on disable and added again by OnEnable.
        /// </summary>
        protected virtual void OnDisable()
        {
            if (inited && bindingObject != null)
            {
                bindingObject.DeregisterValueChangedListener(OnBindingValueChangedEvent);
            }
        }

        /// <summary>
        /// Also removes the binding object's listener from its context node.
        /// </summary>
        protected override void OnDestroy()
        {
            if (bindingObject != null)
            {
                bindingObject.DeregisterValueChangedListener(OnBindingValueChangedEvent);
                bindingObject.OnDestroy();
                bindingObject = null;
                
            }
        }

        protected override void OnRefreshComponent()
        {
            StartCoroutine(OnRefreshComponentRoutine());
        }

        private IEnumerator OnRefreshComponentRoutine()
        {
            // Wait until context is ready
            while (!(inited && bindingObject != null))
            {
                yield return new WaitForEndOfFrame();
            }

            OnBindingValueChangedEvent(bindingObject.GetValue());
        }

        private IEnumerator RegisterBindingObjectListener()
        {
            // Wait until context is ready
            while (!(inited && bindingObject != null))
            {
                yield return new WaitForEndOfFrame();
            }

            bindingObject.RegisterValueChangedListener(OnBindingValueChangedEvent);
        }
    }
}
