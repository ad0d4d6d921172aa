/*
 * Pairs a locale name with a label built once at construction; for example, "en-GB" becomes its
 * translated market string followed by " (en-GB)".
 */
using Phoenix.Mvvm;

namespace Phoenix.Bootstrapper
{
    public class Market(string localeName)
    {
        public string LocaleName { get; } = localeName;

        public string DisplayName { get; } = Translate(localeName);

        private static string Translate(string localeName) =>
            PhoenixStringProviderExtension.GetString("String.MarketSelection." + localeName) + " (" + localeName + ")";
    }
}
