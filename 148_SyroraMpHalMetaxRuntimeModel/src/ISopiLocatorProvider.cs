/*
 * Declares a single parameterless method that returns a Locator.
 */
namespace Syrora.MpHal.MetaxRuntimeModel
{
    internal interface ISopiLocatorProvider
    {
        Locator GetLocator();
    }
}
