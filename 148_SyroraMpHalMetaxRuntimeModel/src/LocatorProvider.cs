/*
 * Wraps one locator as a provider: GetLocator returns that same locator whatever entry is passed.
 */
namespace Syrora.MpHal.MetaxRuntimeModel
{
    internal class LocatorProvider : ILocatorProvider
    {
        private readonly Locator locator;

        public LocatorProvider(Locator locator)
        {
            this.locator = locator;
        }

        public Locator GetLocator(string entry = null, bool activate = false)
        {
            return locator;
        }
    }
}
