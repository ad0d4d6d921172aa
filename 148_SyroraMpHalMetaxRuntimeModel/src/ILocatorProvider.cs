/*
 * One method yields a Locator; entry defaults to null, activate to false.
 */
namespace Syrora.MpHal.MetaxRuntimeModel
{
    internal interface ILocatorProvider
    {
        Locator GetLocator(string entry = null, bool activate = false);
    }
}
