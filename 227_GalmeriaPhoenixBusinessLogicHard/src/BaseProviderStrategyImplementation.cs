/*
 * Holds one provider of type T, set through SetProvider or the setter; reading Provider while it
 * is still null throws InvalidOperationException.
 */
namespace Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade;

internal class BaseProviderStrategyImplementation<T> : IProviderStrategy<T>
{
    private T provider;
    public T Provider
    {
        get => provider is null ? throw new InvalidOperationException("No provider set") : provider;
        set => provider = value;
    }

    public void SetProvider(T provider)
    {
        Provider = provider;
    }
}
