/*
 * Chooses a serial executor for each Bluetooth LE device address and forwards operations and
 * messages to it. When the connection parameters turn parallel execution off, every address maps
 * to a single shared entry, so operations on all devices run one after another. Executors are
 * created on first use through a Lazy stored in a ConcurrentDictionary, each with the filters the
 * provider returns for its key. Scan commands always go to the shared entry. Messages with no
 * address go to every executor that exists. CloseAsync closes all executors together.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Syrora.MpHal.LoggingInterface;
using Syrora.MpHal.MediumService.Common.Android.ActionBlockAdapter;
using Syrora.MpHal.MediumService.Common.Android.BleAbstractions;
using Syrora.MpHal.MediumService.Common.Android.Device;
using Syrora.MpHal.MediumService.Common.Android.OperationExecutor.CommandResponseFilters;
using Syrora.MpHal.MediumService.Common.Android.OperationExecutor.Messages;
using Syrora.MpHal.MediumService.Common.Android.OperationExecutor.Messages.Commands;
using Syrora.MpHal.MediumService.Common.Android.Schedule;

namespace Syrora.MpHal.MediumService.Common.Android.OperationExecutor;

public class SerialOperationExecutorsPool : ISerialOperationExecutorsPool, IBluetoothLEOperationExecutor, IDisposable
{
    private const string DefaultDeviceAddress = "DefaultDeviceAddress";
    /// <summary>
    /// The Lazy wrapper matters because ConcurrentDictionary.GetOrAdd may run its factory more than
    /// once under contention, but only the stored Lazy's Value is read, so each key builds one
    /// executor.
    /// </summary>
    private readonly ConcurrentDictionary<string, Lazy<SerialOperationExecutor>> deviceSerialOperationExecutor =
        new ConcurrentDictionary<string, Lazy<SerialOperationExecutor>>();
    private readonly ICommandResponseFiltersProvider commandResponseFiltersProvider;
    private readonly ILoggerProvider loggingProvider;
    private readonly IDeviceConnectionService deviceConnectionService;
    private readonly ICreateBondCommandSerialExecutor createBondCommandSerialExecutor;
    private readonly IActionBlockFactory actionBlockFactory;
    private readonly IScheduledTaskFactory scheduledTaskFactory;

    public SerialOperationExecutorsPool(
        IDeviceConnectionService deviceConnectionService, 
        ICommandResponseFiltersProvider commandResponseFiltersProvider,
        ICreateBondCommandSerialExecutor createBondCommandSerialExecutor,
        IActionBlockFactory actionBlockFactory, 
        IScheduledTaskFactory scheduledTaskFactory,
        ILoggerProvider loggerProvider)
    {
        this.loggingProvider = loggerProvider;
        this.createBondCommandSerialExecutor = createBondCommandSerialExecutor ?? throw new ArgumentNullException(nameof(createBondCommandSerialExecutor));
        this.commandResponseFiltersProvider = commandResponseFiltersProvider ?? throw new ArgumentNullException(nameof(commandResponseFiltersProvider));
        this.deviceConnectionService = deviceConnectionService ?? throw new ArgumentNullException(nameof(deviceConnectionService));
        this.actionBlockFactory = actionBlockFactory ?? throw new ArgumentNullException(nameof(actionBlockFactory));
        this.scheduledTaskFactory = scheduledTaskFactory ?? throw new ArgumentNullException(nameof(scheduledTaskFactory));
    }

    private SerialOperationExecutor TakeOperationExecutor(string deviceAddress)
    {
        // The flag is read on every call, so changing it later sends addresses to different
        // entries. Executors created under the old setting stay in the dictionary.
        var isParallelExecutionEnabled = deviceConnectionService.DeviceConnectionParameters.IsParallelExecutionEnabled;
        if (!isParallelExecutionEnabled)
        {
            deviceAddress = DefaultDeviceAddress;
        }
        return this.deviceSerialOperationExecutor.GetOrAdd(deviceAddress, 
            _ =>
                new Lazy<SerialOperationExecutor>(() => 
                    new SerialOperationExecutor(
                        Task.Run(async () => 
                        {
                            // The provider receives the key actually used, which is
                            // DefaultDeviceAddress when parallel execution is off.
                            var initialFilters = await this.commandResponseFiltersProvider.GetOrCreateAsync(deviceAddress).ConfigureAwait(false);
                            return initialFilters;
                        }).GetAwaiter().GetResult().ToList(), 
                        this.actionBlockFactory, 
                        this.scheduledTaskFactory, 
                        this.loggingProvider, deviceAddress)))
            .Value;
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Only the bond executor and connection service are released here. The pooled executors are
    /// shut down only through CloseAsync.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
        if (disposing)
        {
            this.createBondCommandSerialExecutor.Dispose();
            this.deviceConnectionService.Cleanup();
        }
    }

    public Task ConnectAsync(IBleDevice device, bool autoConnect)
    {
        // Every public operation follows this pattern: the executor is chosen from device.Address,
        // and the returned task is the command's ResultTask.
        return this.TakeOperationExecutor(device.Address).PostCommandAsync(() => 
            new ConnectCommand(device, autoConnect));
    }

    public Task ConnectAsync(IBleDevice device, bool autoConnect, TimeSpan timeout)
    {
        return this.TakeOperationExecutor(device.Address).PostCommandAsync(() =>
            new ConnectCommand(device, autoConnect, timeout));
    }

    public Task DisconnectAsync(IBleDevice device, bool forceDisconnect = false)
    {
        return this.TakeOperationExecutor(device.Address).PostCommandAsync(() => 
            new DisconnectCommand(device, forceDisconnect));
    }

    public Task<bool> CreateBondAsync(IBleDevice device)
    {
        return this.TakeOperationExecutor(device.Address).PostCommandAsync(() => 
            new CreateBondCommand(device, this.createBondCommandSerialExecutor));
    }

    public Task<IList<IGattService>> DiscoverServicesAsync(IBleDevice device)
    {
        return this.TakeOperationExecutor(device.Address).PostCommandAsync(() =>
            new DiscoverServicesCommand(device));
    }

    public Task<byte[]?> ReadCharacteristicAsync(IBleDevice device, IGattCharacteristic characteristic)
    {
        return this.TakeOperationExecutor(device.Address).PostCommandAsync(() =>
            new ReadCharacteristicCommand(device, characteristic));
    }

    public Task WriteCharacteristicAsync(IBleDevice device, IGattCharacteristic characteristic, byte[] data)
    {
        return this.TakeOperationExecutor(device.Address).PostCommandAsync(() => 
            new WriteCharacteristicCommand(device, characteristic, data));
    }

    public Task WriteDescriptorAsync(IBleDevice device, IBluetoothGattDescriptor descriptor, byte[] data)
    {
        return this.TakeOperationExecutor(device.Address).PostCommandAsync(() =>
            new WriteDescriptorCommand(device, descriptor, data));
    }

    public Task RequestConnectionPriorityAsync(IBleDevice device, BluetoothGattConnectionPriority connectionPriority)
    {
        return this.TakeOperationExecutor(device.Address).PostCommandAsync(() =>
            new RequestConnectionPriorityCommand(device, connectionPriority));
    }

    public Task<int> RequestMtuAsync(IBleDevice device, int mtuSize) =>
        this.TakeOperationExecutor(device.Address).PostCommandAsync(() =>
            new RequestMtuCommand(device, mtuSize));

    public Task<int> ReadRssiAsync(IBleDevice device) => 
        this.TakeOperationExecutor(device.Address).PostCommandAsync(() =>
            new ReadRssiCommand(device));

    public Task SetCharacteristicNotificationAsync(IBleDevice device, IGattCharacteristic characteristic, bool enable) =>
        this.TakeOperationExecutor(device.Address).PostCommandAsync(() => 
            new SetCharacteristicNotificationCommand(device, characteristic, enable));

    public void PostMessage(BluetoothExecutorMessage message)
    {
        switch (message)
        {
            case StartScanningCommand startScanningCommand:
                // Scan commands use the shared entry even when parallel execution is on. The
                // result task is not observed here.
                this.TakeOperationExecutor(DefaultDeviceAddress).PostCommandAsync(startScanningCommand);
                return;
            case StopScanningCommand stopScanningCommand:
                this.TakeOperationExecutor(DefaultDeviceAddress).PostCommandAsync(stopScanningCommand);
                return;
        }
        // A message that does not implement IMessageWithDeviceAddress, or whose address is null or
        // whitespace, counts as a broadcast.
        var address = (message as IMessageWithDeviceAddress)?.Address;

        if (string.IsNullOrWhiteSpace(address))
        {
            // Broadcasts reach every executor, including the shared default entry.
            this.deviceSerialOperationExecutor.ToList().ForEach(device => device.Value.Value.PostMessage(message));
            
            return;
        }

        // Goes through TakeOperationExecutor, so this may create the executor, and the address
        // maps to the shared entry when parallel execution is off.
        this.TakeOperationExecutor(address).PostMessage(message);
    }

    /// <summary>
    /// The port string is used as a device address, so asking for the context of an unknown port
    /// creates an executor for it.
    /// </summary>
    public string GetContext(string port) => this.TakeOperationExecutor(port).Context;

    public async Task CloseAsync()
    {
        // Parallel disposing
        var disposeTasks = this.deviceSerialOperationExecutor.Select(p => p.Value.Value.CloseAsync()).ToArray();

        // WhenAll waits for every close. If any fail, the awaited task rethrows the first failure.
        await Task.WhenAll(disposeTasks).ConfigureAwait(false);
    }
}
