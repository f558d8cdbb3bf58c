/*
 * Binds to one dotted path in a DataBinding Context. Init registers a change listener with the
 * context and caches the node's current value. Each later change updates that cache and is passed
 * on to listeners added through RegisterValueChangedListener. SetPath and SetContext move the
 * registration, and OnDestroy removes it; until it is removed, the node's delegate keeps calling
 * this object. Typed reads convert the cached value when they are asked for it.
 */
using System;
using UnityEngine;
using BrataRen.Framework.DataBinding.Utils;

namespace BrataRen.Framework.DataBinding.Core
{
    public class BindingObject
    {
        public bool isInited { get; private set; }

        Action<object> OnValueChangedEvent;

        public string path;

        Context targetContext;
        private object value;

        public void Init(string path, Context context)
        {
            this.path = path;
            targetContext = context;   
            value = targetContext.RegisterListener(path, OnValueChanged);
            isInited = true;
        }

        public void OnDestroy()
        {
            targetContext.DeregisterListener(path, OnValueChanged);
        }

        public void SetPath(string path)
        {
            targetContext.DeregisterListener(this.path, OnValueChanged);
            this.path = path;
            value = targetContext.RegisterListener(this.path, OnValueChanged);
        }

        public void SetContext(Context context)
        {
            targetContext.DeregisterListener(path, OnValueChanged);
            targetContext = context;
            targetContext.RegisterListener(path, OnValueChanged);
        }

        public object GetValue()
        {
            return value;
        }

        public T GetValue<T>()
        {
            try
            {
                if (value == null) return default(T);
                // A failed conversion gives null, which stands for default(T) as well.
                return (T) (GetValue(typeof(T)) ?? default(T));
            }
            catch (InvalidCastException e)
            {
                throw new InvalidCastException(string.Format("Can't cast value '{0}' of binding '{1}' to type '{2}'", value, path, typeof(T)));
            }
        }

        public object GetValue(Type type)
        {
            if (value == null)
            {
                // With no value, reference types give null and value types give a zeroed instance,
                // e.g. int gives 0.
                return !type.IsValueType ? null : Activator.CreateInstance(type);
            }
            try
            {
                // A failed conversion, such as the string "abc" to int, is logged and yields null
                // instead of throwing.
                return Convert.ChangeType(value, type);
            }
            catch (Exception e)
            {
                DBLogger.LogWarning(e.Message);
                return null;
            }
        }

        protected void OnValueChanged(object value)
        {
            this.value = value;
            if (OnValueChangedEvent != null)
            {
                OnValueChangedEvent.Invoke(value);
            }
        }

        public void RegisterValueChangedListener(Action<object> onValueChanged)
        {
            OnValueChangedEvent += onValueChanged;
            // Every registered listener, not only the one just added, is called at once with the
            // cached value.
            if (OnValueChangedEvent != null)
            {
                OnValueChangedEvent.Invoke(value);
            }
        }

        public void DeregisterValueChangedListener(Action<object> onValueChanged)
        {
            OnValueChangedEvent -= onValueChanged;
        }
    }
}
