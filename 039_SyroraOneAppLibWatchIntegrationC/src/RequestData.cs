/*
 * Abstract base record that every request type derives from; handlers constrain their type
 * parameter to it.
 */
namespace Syrora.OneApp.Lib.WatchIntegration.Contracts
{
    public abstract record RequestData;
}
