namespace Galmeria.Phoenix;

/// <summary>
/// The application's settings, looked up by key.
/// </summary>
public interface IPhoenixApplicationSettings
{
    /// <summary>
    /// The value stored under <paramref name="key"/>, or null when there is none.
    /// </summary>
    string LookupValue(string key);
}
