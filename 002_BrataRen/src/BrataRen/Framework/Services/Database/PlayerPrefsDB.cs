/*
 * Maps the IDataStore calls one to one onto Unity's PlayerPrefs. Setters save at once unless
 * persist is false, and Destroy saves anything still pending.
 */
using UnityEngine;

namespace BrataRen.Framework.Services.Database
{
    /// <summary>
    /// A store backed by PlayerPrefs; a bool is kept as the int 1 or 0.
    /// </summary>
    public class PlayerPrefsDB : IDataStore
    {
        /// <summary>
        /// The game passes false: values are kept as they are.
        /// </summary>
        public PlayerPrefsDB(bool encrypted)
        {
        }

        public void Awake() { }

        public void Start() { }

        public void Destroy()
        {
            // Saves writes still pending from calls made with persist false.
            PersistData();
        }

        public bool GetBool(string key, bool defaultValue = false)
        {
            // A missing key yields the default turned into 1 or 0, so the default comes back. A
            // stored value other than 1, such as 2, reads as false.
            return PlayerPrefs.GetInt(key, defaultValue ? 1 : 0) == 1;
        }

        public int GetInt(string key, int defaultValue = 0)
        {
            return PlayerPrefs.GetInt(key, defaultValue);
        }

        public float GetFloat(string key, float defaultValue = 0f)
        {
            return PlayerPrefs.GetFloat(key, defaultValue);
        }

        public string GetString(string key, string defaultValue = null)
        {
            return PlayerPrefs.GetString(key, defaultValue);
        }

        public bool HasKey(string key)
        {
            return PlayerPrefs.HasKey(key);
        }

        public void SetBool(string key, bool value, bool persist = true)
        {
            // True is stored as 1 and false as 0, matching what GetBool compares against.
            PlayerPrefs.SetInt(key, value ? 1 : 0);
            Persist(persist);
        }

        public void SetInt(string key, int value, bool persist = true)
        {
            PlayerPrefs.SetInt(key, value);
            Persist(persist);
        }

        public void SetFloat(string key, float value, bool persist = true)
        {
            PlayerPrefs.SetFloat(key, value);
            Persist(persist);
        }

        public void SetString(string key, string value, bool persist = true)
        {
            PlayerPrefs.SetString(key, value);
            Persist(persist);
        }

        public void Remove(string key)
        {
            // Does not call Save, so the deletion is only written by a later save.
            PlayerPrefs.DeleteKey(key);
        }

        public void PersistData()
        {
            PlayerPrefs.Save();
        }

        /// <summary>
        /// Shared by every setter: Save runs only when persist is true.
        /// </summary>
        private void Persist(bool persist)
        {
            if (persist)
            {
                PlayerPrefs.Save();
            }
        }
    }
}
