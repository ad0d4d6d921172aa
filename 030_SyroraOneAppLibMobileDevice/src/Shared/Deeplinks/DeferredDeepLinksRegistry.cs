/*
 * Holds at most one deferred deep link parameter. Registering a new one replaces the previous one,
 * and MarkDeepLinkHandled clears it so HasAnyDeepLink turns false.
 */
using Syrora.OneApp.Lib.Diagnostics.Contracts;
using Syrora.OneApp.Lib.MobileDevice.Contracts.Deeplink.Parameter;

namespace Syrora.OneApp.Lib.MobileDevice.Shared.Deeplinks;

internal sealed class DeferredDeepLinksRegistry : IDeferredDeepLinksRegistry
{
    private readonly IAppLogger<DeferredDeepLinksRegistry> _logger;

    public DeferredDeepLinksRegistry(IAppLogger<DeferredDeepLinksRegistry> logger)
    {
        _logger = logger;
    }

    public void RegisterDeferred(DeepLinkParameter parameter)
    {
        RegisteredParameter = parameter;
        _logger.Information(
            "Registered new deep link of type {parameterType} with executionType: {parameterExecutionType}",
            new object[] { parameter.GetType(), parameter.ExecutionType });
    }

    public DeepLinkParameter? RegisteredParameter { get; private set; } = null;

    public bool HasAnyDeepLink => RegisteredParameter != null;

    public void MarkDeepLinkHandled()
    {
        RegisteredParameter = null;
    }
}
