/*
 * Combines several stores into one IDataStore. Reads ask the backends in constructor order and use
 * the first that has the key. Writes, removals, saves and lifecycle calls go to every backend so
 * they hold the same data. With no backends every read gives its default and every write does
 * nothing.
 */
namespace BrataRen.Framework.Services.Database
{
    /// <summary>
    /// Reads from the first backend that has the key and writes to every backend.
    /// </summary>
    public class MultiBackendDatabase : IDataStore
    {
        private IDataStore[] backends;

        public MultiBackendDatabase(params IDataStore[] backends)
        {
            this.backends = backends;
        }

        public void Awake()
        {
            foreach (var backend in backends) backend.Awake();
        }

        public void Start()
        {
            foreach (var backend in backends) backend.Start();
        }

        public void Destroy()
        {
            foreach (var backend in backends) backend.Destroy();
        }

        public bool GetBool(string key, bool defaultValue = false)
        {
            var backend = Find(key);
            // With backends A and B and the key only in B, the value comes from B. When no backend
            // has the key, the default is returned without calling any getter.
            return backend != null ? backend.GetBool(key, defaultValue) : defaultValue;
        }

        public int GetInt(string key, int defaultValue = 0)
        {
            var backend = Find(key);
            return backend != null ? backend.GetInt(key, defaultValue) : defaultValue;
        }

        public float GetFloat(string key, float defaultValue = 0f)
        {
            var backend = Find(key);
            return backend != null ? backend.GetFloat(key, defaultValue) : defaultValue;
        }

        public string GetString(string key, string defaultValue = null)
        {
            var backend = Find(key);
            return backend != null ? backend.GetString(key, defaultValue) : defaultValue;
        }

        public bool HasKey(string key)
        {
            return Find(key) != null;
        }

        public void SetBool(string key, bool value, bool persist = true)
        {
            // The persist flag is passed through unchanged, so each backend decides when it saves.
            foreach (var backend in backends) backend.SetBool(key, value, persist);
        }

        public void SetInt(string key, int value, bool persist = true)
        {
            foreach (var backend in backends) backend.SetInt(key, value, persist);
        }

        public void SetFloat(string key, float value, bool persist = true)
        {
            foreach (var backend in backends) backend.SetFloat(key, value, persist);
        }

        public void SetString(string key, string value, bool persist = true)
        {
            foreach (var backend in backends) backend.SetString(key, value, persist);
        }

        public void Remove(string key)
        {
            // Removing the key from all backends keeps a later backend from still answering for
            // it.
            foreach (var backend in backends) backend.Remove(key);
        }

        public void PersistData()
        {
            foreach (var backend in backends) backend.PersistData();
        }

        /// <summary>
        /// Order matters: an earlier backend shadows any later one holding the same key.
        /// </summary>
        private IDataStore Find(string key)
        {
            foreach (var backend in backends)
            {
                if (backend.HasKey(key)) return backend;
            }
            return null;
        }
    }
}
