using System;

namespace Galmeria.Phoenix.CommonUI;

/// <summary>
/// Properties or methods with this attribute are subject to dynamic language change.
/// If the app starts a login session in english and then at some point the user
/// selects let's say german, everything which is decorated with this attribute will be reloaded to the
/// new language
/// </summary>
[AttributeUsage(AttributeTargets.Method | AttributeTargets.Property, AllowMultiple = false)]
public sealed class LanguageChangeAwareAttribute : Attribute
{
}
