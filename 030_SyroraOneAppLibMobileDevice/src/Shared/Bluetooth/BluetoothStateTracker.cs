/*
 * Tracks whether the Bluetooth adapter is on and turns that state into a BluetoothOffMessage
 * source. The state stream starts with the adapter's current value and then follows its state
 * changes. Repeats are dropped, WithValue narrows the values to bool, and Replay(1) shares the
 * stream so late subscribers get the latest state. Changes to on after the first value are
 * recorded as a step in a connectivity performance measurement.
 */
using System.Reactive.Linq;
using Syrora.OneApp.Lib.AppMessaging.Contracts;
using Syrora.OneApp.Lib.AppMessaging.Contracts.Messages;
using Syrora.OneApp.Lib.Diagnostics.Contracts.PerformanceMeasurement;
using Syrora.OneApp.Lib.Diagnostics.Contracts.Sensors;
using Syrora.OneApp.Lib.MobileDevice.Contracts.Bluetooth;

namespace Syrora.OneApp.Lib.MobileDevice.Shared.Bluetooth;

public sealed class BluetoothStateTracker : IBluetoothStateTracker, IAppMessageSource<BluetoothOffMessage>
{
    private readonly IBluetoothAdapter _bluetoothAdapter;
    private readonly IPerformanceMeasurementService? _performanceMeasurementService;
    private bool _initializationDone;

    /// <summary>
    /// Single reused instance, so consecutive off states compare equal and DistinctUntilChanged
    /// suppresses them.
    /// </summary>
    private readonly BluetoothOffMessage _message = new();
    
    public BluetoothStateTracker(IBluetoothAdapter bluetoothAdapter, IPerformanceMeasurementService? performanceMeasurementService)
    {
        _bluetoothAdapter = bluetoothAdapter;
        _performanceMeasurementService = performanceMeasurementService;
        BluetoothStateObservable = Observable.Defer(() => _bluetoothAdapter.BluetoothStatesObservable
                .Select(b => (bool?)b)
                .StartWith(_bluetoothAdapter.IsActive))
            .DistinctUntilChanged()
            .WithValue()
            .Do(LogBluetoothOn)
            .Replay(1)
            .AutoConnect();
    }

    public void Dispose()
    {
        _bluetoothAdapter.Dispose();
    }
    
    /// <summary>
    /// An unknown adapter state reads as off.
    /// </summary>
    public bool IsActive => _bluetoothAdapter.IsActive ?? false;

    public IObservable<bool> BluetoothStateObservable { get; }

    public IDisposable Subscribe(IObserver<BluetoothOffMessage> observer)
    {
        return BluetoothStateObservable
            .Select(bluetoothActive => bluetoothActive ? null : _message)
            .DistinctUntilChanged()
            .Subscribe(observer);
    }

    private void LogBluetoothOn(bool bluetoothState)
    {
        // The first value is the starting state, not a change, so it is skipped; Do sits before
        // Replay and so runs once per value, not once per subscriber.
        if (!_initializationDone)
        {
            //we don't interested in initial state 
            _initializationDone = true;
            return;
        }

        if (bluetoothState)
        {
            // Only changes to on are recorded; the returned step is discarded.
            _ = _performanceMeasurementService?.StartOrContinueMeasurement(ConnectivityPerformanceSensor.SensorName, ConnectivityPerformanceSensor.SensorId).RecordStep("Bluetooth on");
        }
    }
}
