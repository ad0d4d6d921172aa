/*
 * Exposes the MAUI Preferences store behind IPreferencesWrapper. The scalar overloads pass
 * straight through to the static Preferences API, while sequences are stored as one JSON string
 * per key. Both sequence methods build a fresh JsonWrapper, so a value written with SetIEnumerable
 * is read back with GetIEnumerable using a compatible element type.
 */
using Syrora.OneApp.Lib.InternalFramework.Json;
using Syrora.OneApp.Lib.Storage.Contracts.AppPreferences;
using Microsoft.Maui.Storage;

namespace Syrora.OneApp.Lib.Storage.AppPreferences;

public sealed class PreferencesWrapper : IPreferencesWrapper
{
    public string Get(string key, string defaultValue) => Preferences.Get(key, defaultValue);

    public bool Get(string key, bool defaultValue) => Preferences.Get(key, defaultValue);

    public int Get(string key, int defaultValue) => Preferences.Get(key, defaultValue);

    public double Get(string key, double defaultValue) => Preferences.Get(key, defaultValue);

    public long Get(string key, long defaultValue) => Preferences.Get(key, defaultValue);

    public DateTime Get(string key, DateTime defaultValue) => Preferences.Get(key, defaultValue);

    public IEnumerable<T>? GetIEnumerable<T>(string key, IEnumerable<T> defaultValue)
    {
        var jsonWrapper = new JsonWrapper();
        // The default is serialized first because the value is stored as a string here. On a
        // missing key the default's JSON is returned and then deserialized, so the caller gets a
        // deserialized copy rather than the defaultValue instance.
        var defaultValueJson = jsonWrapper.Serialize(defaultValue);
        var json = Preferences.Get(key, defaultValueJson);

        return jsonWrapper.Deserialize<IEnumerable<T>>(json);
    }

    public void Set(string key, string value) => Preferences.Set(key, value);

    public void Set(string key, bool value) => Preferences.Set(key, value);

    public void Set(string key, int value) => Preferences.Set(key, value);

    public void Set(string key, double value) => Preferences.Set(key, value);

    public void Set(string key, long value) => Preferences.Set(key, value);

    public void Set(string key, DateTime value) => Preferences.Set(key, value);

    public void SetIEnumerable<T>(string key, IEnumerable<T> values)
    {
        var jsonWrapper = new JsonWrapper();
        Preferences.Set(key, jsonWrapper.Serialize(values));
    }

    public void RemoveKey(string key) => Preferences.Remove(key);

    public bool HasKey(string key) => Preferences.ContainsKey(key);
}
