namespace Syrora.OneApp.Lib.Storage.Contracts.AppPreferences;

/// <summary>
/// The app's key-value preferences: one value per key, read with a default for a missing key.
/// </summary>
public interface IPreferencesWrapper
{
    string Get(string key, string defaultValue);

    bool Get(string key, bool defaultValue);

    int Get(string key, int defaultValue);

    double Get(string key, double defaultValue);

    long Get(string key, long defaultValue);

    DateTime Get(string key, DateTime defaultValue);

    IEnumerable<T>? GetIEnumerable<T>(string key, IEnumerable<T> defaultValue);

    void Set(string key, string value);

    void Set(string key, bool value);

    void Set(string key, int value);

    void Set(string key, double value);

    void Set(string key, long value);

    void Set(string key, DateTime value);

    void SetIEnumerable<T>(string key, IEnumerable<T> values);

    void RemoveKey(string key);

    bool HasKey(string key);
}
