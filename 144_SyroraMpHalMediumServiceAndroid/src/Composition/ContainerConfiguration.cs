/*
 * Registers the Android Bluetooth services in the dependency-injection container. The receiver
 * decorator is a singleton, and every transient status handler and controller factory built here
 * gets that same instance, so they all subscribe through one broadcast receiver. The Android
 * medium detection replaces an earlier IMediumDetection registration. The configuration source and
 * the scan-window limitation are singletons, built when first requested.
 */
using System.Linq;
using Android.App;
using Syrora.MpHal.HearingInstrumentCore.Composition;
using Syrora.MpHal.LoggingInterface;
using Syrora.MpHal.MediumService.Android.Configuration;
using Syrora.MpHal.MediumService.Common;
using Syrora.MpHal.MediumService.Common.Android;
using Syrora.MpHal.MediumService.Common.Android.BleAbstractions;
using Syrora.MpHal.MediumService.Common.Android.Device;
using Syrora.MpHal.MediumService.Common.Android.Device.Connect;
using Syrora.MpHal.MediumService.Common.Android.Detection;
using Syrora.MpHal.MediumService.Common.Android.OperationExecutor;
using Syrora.MpHal.MediumService.Common.Android.Utils;
using Syrora.MpHal.MediumService.Common.Bluetooth;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Android.Bluetooth;

namespace Syrora.MpHal.MediumService.Android.Composition
{
	public sealed class ContainerConfiguration
	{
		public void Configure(IServiceCollection serviceCollection)
		{
			serviceCollection.AddSingleton<IBluetoothBroadcastReceiverDecorator>(provider =>
			{
				// The system service is cast with as, so the decorator gets null if the returned
				// service is not a BluetoothManager.
				return new BluetoothBroadcastReceiverDecorator(provider.GetRequiredService<ILoggerProvider>(),
					Application.Context.GetSystemService(global::Android.Content.Context.BluetoothService) as BluetoothManager);
			});

			serviceCollection.AddTransient<IBluetoothStatusEventHandler>(provider =>
			{
				return new AndroidBluetoothStatusEventHandler(provider.GetRequiredService<ILoggerProvider>(),
					provider.GetRequiredService<IBluetoothBroadcastReceiverDecorator>());
			});


			serviceCollection.AddTransient<IMediumControllerFactory>(
				provider =>
					new MediumControllerFactory(
						provider.GetRequiredService<ILoggerProvider>(),
						provider.GetRequiredService<IDeviceConnectionService>(),
						provider.GetRequiredService<IConnectFlow>(),
						provider.GetRequiredService<IDetectFlow>(),
						provider.GetRequiredService<ISerialOperationExecutorsPoolFactory>(),
						provider.GetRequiredService<ICommandResponseFiltersProvider>(),
						provider.GetRequiredService<IBle5In30ScanWindowLimitation>(),
						provider.GetRequiredService<IBluetoothBroadcastReceiverDecorator>()
					),
				"Android"
			);

			// Only the first IMediumDetection descriptor is removed. Because the Android
			// registration is added afterwards, it is the last one, and that is the one a
			// single-service resolve returns. Removing before adding also keeps FirstOrDefault
			// from picking the new registration when no earlier one exists.
			serviceCollection.Remove(serviceCollection.FirstOrDefault(x => x.ServiceType == typeof(IMediumDetection)));

			serviceCollection.AddTransient<IMediumDetection>(
				provider =>
					new BluetoothMediumDetection(
						provider.GetRequiredService<ILoggerProvider>(),
						provider.GetRequiredService<IBluetoothStatusEventHandler>(),
						provider.GetRequiredService<IMediumControllerFactoryResolver>()
					)
			);

			serviceCollection.AddTransient<IBluetoothStateProvider>(
				provider =>
					new BluetoothStateProvider(
					)
			);

			serviceCollection.AddSingleton<IConfigurationSource>(provider =>
			{
				// GetService is used rather than GetRequiredService, so the provider is built with
				// a null logger when none is registered, and its constructor accepts that.
				return new Configuration.ConfigurationProvider(provider.GetService<ILoggerProvider>());
			});

			serviceCollection.AddSingleton<IBle5In30ScanWindowLimitation>(provider =>
			{
				return new Ble5In30ScanWindowLimitation(
					provider.GetRequiredService<ILoggerProvider>());
			});
		}
	}
}
