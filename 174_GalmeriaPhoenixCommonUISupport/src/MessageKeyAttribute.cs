namespace Galmeria.Phoenix.CommonUI.Support;

/// <summary>
/// Names the message shown to the user for an enum value (no part held it; LaunchResult marks its results with it).
/// </summary>
[AttributeUsage(AttributeTargets.Field)]
public sealed class MessageKeyAttribute : Attribute
{
    public MessageKeyAttribute(string key)
    {
        Key = key;
    }

    /// <summary>
    /// The message key.
    /// </summary>
    public string Key { get; }
}
