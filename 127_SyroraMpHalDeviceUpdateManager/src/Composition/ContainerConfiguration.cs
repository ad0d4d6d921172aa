using Microsoft.Extensions.DependencyInjection;
using Syrora.MpHal.ChipService;
using Syrora.MpHal.DeviceUpdateManager.DeviceDataUpdate;
using Syrora.MpHal.DeviceUpdateManager.DeviceUpdate;
using Syrora.MpHal.DeviceUpdateManager.WriteImage;
using Syrora.MpHal.HearingInstrumentCore.ExternalCallbacksWrapper;
using Syrora.MpHal.LoggingInterface;

namespace Syrora.MpHal.DeviceUpdateManager.Composition
{
    /// <summary>
    /// Registers the device update, device data update and write image managers as singletons,
    /// each with its controller factory and event callback handler.
    /// </summary>
    public sealed class ContainerConfiguration
    {
        public void Configure(IServiceCollection serviceCollection)
        {
            serviceCollection.AddSingleton<IDeviceUpdateManager>(
                provider => new DeviceUpdateManagerImplementation(
                    new DeviceUpdateControllerFactory(
                        provider.GetRequiredService<IChipService>(),
                        provider.GetService<ILoggerProvider>()),
                    new DeviceUpdateEventCallbackHandler(provider.GetRequiredService<IExternalCallbackWrapper>()),
                    provider.GetService<ILogger<DeviceUpdateManagerImplementation>>()));

            serviceCollection.AddSingleton<IDeviceDataUpdateManager>(
                provider => new DeviceDataUpdateManagerImplementation(
                    new DeviceDataUpdateControllerFactory(
                        provider.GetRequiredService<IChipService>(),
                        provider.GetService<ILoggerProvider>()),
                    new DeviceDataUpdateEventCallbackHandler(provider.GetRequiredService<IExternalCallbackWrapper>()),
                    provider.GetService<ILogger<DeviceDataUpdateManagerImplementation>>()));

            serviceCollection.AddSingleton<IWriteImageManager>(
                provider => new WriteImageManagerImplementation(
                    provider.GetRequiredService<IChipService>(),
                    provider.GetService<ILogger<WriteImageManagerImplementation>>(),
                    new WriteImageEventCallbackHandler(provider.GetRequiredService<IExternalCallbackWrapper>())));
        }
    }
}
