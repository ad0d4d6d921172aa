/*
 * Registers the write-image, device-update and device-data-update services with a dependency
 * injection container. Each area has a manager, a callback handler and, for the update areas, a
 * controller factory. Managers and callback handlers are singletons, while controller factories
 * are transient. Each manager is built from services resolved from the same provider. IChipService
 * and the logging services must already be resolvable, because GetRequiredService throws when a
 * service is missing.
 */
using Syrora.MpHal.DeviceUpdateManager.DeviceDataUpdate;
using Syrora.MpHal.DeviceUpdateManager.DeviceUpdate;
using Syrora.MpHal.DeviceUpdateManager.WriteImage;
using Microsoft.Extensions.DependencyInjection;

namespace Syrora.MpHal.DeviceUpdateManager.Composition;

/// <summary>  
/// Configures the container with the required services.  
/// </summary>  
public sealed class ContainerConfiguration
{
    /// <summary>  
    /// Configures the service collection with the necessary services.  
    /// </summary>  
    /// <param name="serviceCollection">The service collection to configure.</param>  
    public void Configure(IServiceCollection serviceCollection)
    {
        // Write image services
        serviceCollection.AddSingleton<IWriteImageManager>(provider =>
            new WriteImage.WriteImageManagerImplementation(
                provider.GetRequiredService<ChipService.IChipService>(),
                provider.GetRequiredService<LoggingInterface.ILogger<WriteImage.WriteImageManagerImplementation>>(),
                provider.GetRequiredService<WriteImage.IWriteImageEventCallbackHandler>()));

        // The manager registered above depends on this handler. Registration order does not
        // matter, because these factory lambdas only run when a service is first resolved.
        serviceCollection.AddSingleton<IWriteImageEventCallbackHandler>(provider =>
        {
            // Each callback handler gets its own ExternalCallbackWrapper instance. Here the
            // wrapper logs under the handler's own type.
            var externalCallbackWrapper =
                new HearingInstrumentCore.ExternalCallbacksWrapper.ExternalCallbackWrapper(
                    provider
                        .GetRequiredService<LoggingInterface.ILogger<WriteImage.WriteImageEventCallbackHandler>>());
            return new WriteImage.WriteImageEventCallbackHandler(externalCallbackWrapper);
        });

        // Device update services
        serviceCollection.AddTransient<DeviceUpdate.IDeviceUpdateControllerFactory>(provider =>
            new DeviceUpdate.DeviceUpdateControllerFactory(
                provider.GetRequiredService<ChipService.IChipService>(),
                provider.GetRequiredService<LoggingInterface.ILoggerProvider>()));

        // The container creates this handler once and hands the same instance to
        // DeviceUpdateManagerImplementation below.
        serviceCollection.AddSingleton<DeviceUpdate.IDeviceUpdateEventCallbackHandler>(provider =>
        {
            // This wrapper is given the manager's logger type rather than the handler's type,
            // unlike the write-image registration.
            var externalCallbackWrapper =
                new HearingInstrumentCore.ExternalCallbacksWrapper.ExternalCallbackWrapper(
                    provider.GetRequiredService<LoggingInterface.ILogger<DeviceUpdate.DeviceUpdateManagerImplementation
                    >>());

            return new DeviceUpdate.DeviceUpdateEventCallbackHandler(externalCallbackWrapper);
        });

        // Although the controller factory is transient, it is resolved only once, inside this
        // singleton's construction. The manager therefore keeps a single factory instance for its
        // lifetime.
        serviceCollection.AddSingleton<IDeviceUpdateManager>(provider =>
            new DeviceUpdate.DeviceUpdateManagerImplementation(
                provider.GetRequiredService<DeviceUpdate.IDeviceUpdateControllerFactory>(),
                provider.GetRequiredService<DeviceUpdate.IDeviceUpdateEventCallbackHandler>(),
                provider.GetRequiredService<LoggingInterface.ILogger<DeviceUpdate.DeviceUpdateManagerImplementation>>()));

        // DataUpdate
        serviceCollection.AddTransient<DeviceDataUpdate.IDeviceDataUpdateControllerFactory>(provider =>
            new DeviceDataUpdate.DeviceDataUpdateControllerFactory(
                provider.GetRequiredService<ChipService.IChipService>(),
                provider.GetRequiredService<LoggingInterface.ILoggerProvider>()));

        serviceCollection.AddSingleton<DeviceDataUpdate.IDeviceDataUpdateEventCallbackHandler>(provider =>
        {
            // As in the device-update registration, this wrapper logs under the manager's type.
            var externalCallbackWrapper =
                new HearingInstrumentCore.ExternalCallbacksWrapper.ExternalCallbackWrapper(
                    provider.GetRequiredService<LoggingInterface.ILogger<
                        DeviceDataUpdate.DeviceDataUpdateManagerImplementation>>());

            return new DeviceDataUpdate.DeviceDataUpdateEventCallbackHandler(externalCallbackWrapper);
        });

        // The same pattern applies here: one data update manager holds one transient factory
        // instance, the shared singleton handler and a typed logger.
        serviceCollection.AddSingleton<IDeviceDataUpdateManager>(provider =>
            new DeviceDataUpdate.DeviceDataUpdateManagerImplementation(
                provider.GetRequiredService<DeviceDataUpdate.IDeviceDataUpdateControllerFactory>(),
                provider.GetRequiredService<DeviceDataUpdate.IDeviceDataUpdateEventCallbackHandler>(),
                provider.GetRequiredService<LoggingInterface.ILogger<
                    DeviceDataUpdate.DeviceDataUpdateManagerImplementation>>()));
    }
}
