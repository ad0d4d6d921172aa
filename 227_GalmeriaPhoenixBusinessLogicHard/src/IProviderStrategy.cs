/*
 * Holds a replaceable provider of type T, set through SetProvider.
 */
namespace Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade;

internal interface IProviderStrategy<T>
{
    void SetProvider(T provider);

    T Provider { get; }
}
