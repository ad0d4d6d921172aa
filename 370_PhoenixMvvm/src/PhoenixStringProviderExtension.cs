using System;
using System.Windows;
using System.Windows.Markup;

namespace Phoenix.Mvvm
{
    /// <summary>
    /// Gives the localized string stored under a key in the application's resources (the string
    /// libraries merged at start-up), in XAML as {mvvm:PhoenixStringProvider String.Button.Next}.
    /// A key without a string gives the key itself.
    /// </summary>
    [MarkupExtensionReturnType(typeof(string))]
    public class PhoenixStringProviderExtension : MarkupExtension
    {
        public PhoenixStringProviderExtension()
        {
        }

        public PhoenixStringProviderExtension(string key)
        {
            Key = key;
        }

        [ConstructorArgument("key")]
        public string Key { get; set; }

        public override object ProvideValue(IServiceProvider serviceProvider) => GetString(Key);

        public static string GetString(string key)
        {
            return Application.Current?.TryFindResource(key) as string ?? key;
        }
    }
}
