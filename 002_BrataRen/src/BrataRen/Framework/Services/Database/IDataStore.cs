namespace BrataRen.Framework.Services.Database
{
    /// <summary>
    /// The write side of a key/value store. With persist true the value is saved at once;
    /// otherwise it is saved by the next PersistData (or when the app quits).
    /// </summary>
    public interface IWDataStore
    {
        void SetBool(string key, bool value, bool persist = true);

        void SetInt(string key, int value, bool persist = true);

        void SetFloat(string key, float value, bool persist = true);

        void SetString(string key, string value, bool persist = true);

        void Remove(string key);

        void PersistData();
    }

    /// <summary>
    /// A key/value store; a getter gives the default for a missing key.
    /// </summary>
    public interface IDataStore : IWDataStore, IProvider
    {
        bool GetBool(string key, bool defaultValue = false);

        int GetInt(string key, int defaultValue = 0);

        float GetFloat(string key, float defaultValue = 0f);

        string GetString(string key, string defaultValue = null);

        bool HasKey(string key);
    }
}
