using System.Reactive.Linq;
using System.Reactive.Subjects;
using Syrora.OneApp.Lib.Hal.Session.Contracts.HearingInstrument;
using Syrora.OneApp.Lib.Hal.Session.Contracts.HearingInstrument.HiGroup;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState.ChangeDetection;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState.HiStatus;
using Syrora.OneApp.Lib.InternalFramework;
using Syrora.OneApp.Lib.MobileDevice.Contracts;

namespace OneApp.Modules.Tests;

/// <summary>
/// Plain stand-in for the hearing instruments as the HAL wrapper (026, not built) reports them: one session with the
/// paired instruments, their identification and firmware data; no instrument changes.
/// </summary>
internal sealed class InstrumentSession : ISessionStateTracker, IHiChangeDetector
{
    private readonly BehaviorSubject<ISessionState> _state;

    public InstrumentSession(params Instrument[] instruments)
    {
        var left = instruments.FirstOrDefault(i => i.Side == Side.Left);
        var right = instruments.FirstOrDefault(i => i.Side == Side.Right);
        _state = new BehaviorSubject<ISessionState>(ActivatedState(new InstrumentsGroup(left, right)));
    }

    /// <summary>The instruments of the group are connected and activated.</summary>
    public void Activate(InstrumentsGroup instruments) => _state.OnNext(ActivatedState(instruments));

    private static State ActivatedState(InstrumentsGroup instruments) =>
        new(instruments, instruments.Left is null ? null : new ActivatedStatus(), instruments.Right is null ? null : new ActivatedStatus());

    public ISessionState CurrentState => _state.Value;

    public IDisposable Subscribe(IObserver<ISessionState> observer) => _state.Subscribe(observer);

    public IDisposable Subscribe(IObserver<HiChangeType> observer) => Observable.Never<HiChangeType>().Subscribe(observer);

    private sealed record State(InstrumentsGroup SelectedHearingInstruments, ConnectionStatus? LeftConnectionStatus, ConnectionStatus? RightConnectionStatus)
        : ISessionState
    {
        public string SessionId => "session-1";
        public string PairingSessionId => "pairing-1";
        ConnectionStatus ISessionState.LeftConnectionStatus => LeftConnectionStatus!;
        ConnectionStatus ISessionState.RightConnectionStatus => RightConnectionStatus!;
    }
}

internal sealed record Instrument(Side Side, string Port, IIdentificationData IdentificationData, IFirmwareData FirmwareData) : IHearingInstrument
{
    public string Name => "Test hearing aid";
    public Version Version => new(1, 0);
    public string Model => "TestModel";
    public string MarketingStyle => "RIE";
    public FittingState FittingState => FittingState.Verified;
    public Guid? CorrelationId => null;
    public IReadOnlyDictionary<string, object> RawHiData { get; } = new Dictionary<string, object>();
    public bool? RecoverableSettingsFound => null;
}

internal sealed record Identification(string SerialNumber, uint InternalInstrumentBrand, uint InternalInstrumentModel) : IIdentificationData
{
    public Version ReleasePackageVersion => new(1, 0);
    public uint GenericModel => 7;
    public Version GenericModelVersion => new(2, 0);
    public string FittingApplicationId => "fitting";
    public Version FittingApplicationVersion => new(1, 0);
    public DateTime LastFittingDate => new(2026, 1, 1);
    public uint HardwarePlatformConfiguration => 3;
    public Version HardwarePlatformConfigurationVersion => new(1, 0);
    public Version BrandedProductModelVersion => new(4, 0);
    public string BatteryType => "LiIon";
    public string BatterySize => "312";
    public string CompanionSerialNumber => string.Empty;
    public string ThisDeviceCompanionId => string.Empty;
    public string OtherDeviceCompanionId => string.Empty;
    public string AudiologicalStyle => "RIE";
    public string ManufacturerNameString => "Test";
    public string ModelNumberString => "1";
    public string SoftwareRevisionString => "1.0.0";
    public string Telecoil => "No";
    public Version FinalImageVersion => new(1, 0);
    public uint? Style => null;
    public uint? PairingTimer => null;
    public Guid? FittingId => null;
}

internal sealed record Firmware(Version PrimaryAppVersion) : IFirmwareData
{
    public Version MaintenanceAppVersion => new(1, 0);
    public Version HdGenerationVersion => new(5, 3);
    public bool BatteryLow => false;
    public Guid? UpdateToken => null;
    public string SoftwareRevisionString => PrimaryAppVersion.ToString();
    public string UpdateStatus => "None";
    public string FirmwareRevisionString => PrimaryAppVersion.ToString();
}

/// <summary>
/// The hearing aids in pairing mode next to the phone, as the HAL's pairing (026) finds them: detection finds the
/// group, connecting activates the selected instruments in the session; nothing is cached from an earlier pairing.
/// </summary>
internal sealed class PairingDevice(InstrumentSession session, InstrumentsGroup nearby)
    : Syrora.OneApp.Lib.Hal.Pairing.Contracts.IPairingManager, Syrora.OneApp.Lib.Hal.Session.Contracts.ISessionManager,
        Syrora.OneApp.Lib.Hal.Pairing.Contracts.HiValidation.IHearingInstrumentGenerationValidator,
        Syrora.OneApp.Lib.Hal.Pairing.Contracts.HiValidation.IHearingInstrumentBrandValidator
{
    public InstrumentsGroup? Selected { get; private set; }

    public Syrora.OneApp.Lib.Hal.Session.Contracts.SessionMode.SessionMode CurrentSessionMode { get; set; } =
        new Syrora.OneApp.Lib.Hal.Session.Contracts.SessionMode.IdleSessionMode();

    public IObservable<IEnumerable<InstrumentsGroup>> DetectedInstrumentGroupsObservable => Observable.Return(new[] { nearby });

    public Task<bool> SetSessionModeAsync(Syrora.OneApp.Lib.Hal.Session.Contracts.SessionMode.SessionMode sessionMode)
    {
        CurrentSessionMode = sessionMode;
        return Task.FromResult(true);
    }

    public void Initialize()
    {
    }

    public bool IsValid(InstrumentsGroup instrumentGroup) => true;

    public Task ReinitializeSessionAsync() => Task.CompletedTask;

    public Task<InstrumentsGroup> DetectHearingInstrumentsAsync(CancellationToken cancellationToken) => Task.FromResult(nearby);

    public Task<IEnumerable<InstrumentsGroup>> DetectAllHearingInstrumentsAsync(CancellationToken cancellationToken) =>
        Task.FromResult<IEnumerable<InstrumentsGroup>>(new[] { nearby });

    public Task SelectHearingInstrumentsAsync(InstrumentsGroup instrumentsGroup)
    {
        Selected = instrumentsGroup;
        return Task.CompletedTask;
    }

    public Task ConnectHearingInstrumentsAsync(InstrumentsGroup detectedInstruments, CancellationToken cancellationToken)
    {
        session.Activate(detectedInstruments);
        return Task.CompletedTask;
    }

    public Task ReconnectHearingInstrumentsAsync(InstrumentsGroup detectedInstruments, CancellationToken cancellationToken) =>
        ConnectHearingInstrumentsAsync(detectedInstruments, cancellationToken);

    public Task<string[]> GetBleConnectedPorts() => Task.FromResult(Array.Empty<string>());

    public Task<bool> UnpairHearingInstrumentsAsync() => Task.FromResult(true);

    public Task<InstrumentsGroup> LoadSessionFromCacheAsync() => Task.FromResult(new InstrumentsGroup());

    public Task<bool> AnyBleConnectedDevicesMatchCached() => Task.FromResult(false);

    public Task<bool> ShouldUnpairHearingAidsAsync() => Task.FromResult(false);

    public Task RestoreHearingInstrumentsFromCacheAsync(InstrumentsGroup instrumentsGroup) => Task.CompletedTask;

    public Task SubscribeToBleEvents() => Task.CompletedTask;
}

/// <summary>The phone as the app's device information reports it (030's is Android only).</summary>
internal sealed class PhoneDeviceInfo : IDeviceInfo
{
    public Version OsVersion => new(14, 0);
    public string DeviceModel => "TestPhone";
    public string DeviceManufacturer => "TestMaker";
    public Syrora.OneApp.Lib.MobileDevice.Contracts.Platform GetPlatform() => Syrora.OneApp.Lib.MobileDevice.Contracts.Platform.Android;
    public string GetSecurityPatch() => "2026-01-01";
    public string Bucket => "bucket-a";
    public Task<bool> CheckIfBackgroundRefreshIsEnabled() => Task.FromResult(true);
}

/// <summary>
/// A service whose part cannot run here (HAL wrapper, Android platform, an unbuilt module), present but idle: calls
/// complete with default values, its event streams never fire.
/// </summary>
internal class AbsentService : System.Reflection.DispatchProxy
{
    public static object Create(Type serviceType) =>
        typeof(System.Reflection.DispatchProxy).GetMethod(nameof(Create), 2, Type.EmptyTypes)!
            .MakeGenericMethod(serviceType, typeof(AbsentService)).Invoke(null, null)!;

    protected override object? Invoke(System.Reflection.MethodInfo? targetMethod, object?[]? args)
    {
        var returnType = targetMethod!.ReturnType;
        if (returnType == typeof(void))
            return null;
        if (returnType == typeof(Task))
            return Task.CompletedTask;
        if (returnType == typeof(IDisposable))
            return System.Reactive.Disposables.Disposable.Empty;
        if (returnType.IsGenericType && returnType.GetGenericTypeDefinition() == typeof(Task<>))
        {
            var result = returnType.GetGenericArguments()[0];
            return typeof(Task).GetMethod(nameof(Task.FromResult))!.MakeGenericMethod(result)
                .Invoke(null, new[] { result.IsValueType ? Activator.CreateInstance(result) : null });
        }

        if (returnType.IsGenericType && returnType.GetGenericTypeDefinition() == typeof(IObservable<>))
            return typeof(Observable).GetMethod(nameof(Observable.Never), Type.EmptyTypes)!
                .MakeGenericMethod(returnType.GetGenericArguments()[0]).Invoke(null, null);

        return returnType.IsValueType ? Activator.CreateInstance(returnType) : null;
    }
}

/// <summary>The phone's location: permission granted, location on (030's is Android only).</summary>
internal sealed class PhoneLocation : Syrora.OneApp.Lib.MobileDevice.Contracts.Location.ILocationInfo
{
    public IObservable<bool> PermissionGranted => Observable.Return(true);
    public bool LocationEnabled => true;
    public bool LocationServicesAvailable => true;
    public bool SupportsPreciseLocation => true;
    public bool SupportsLocationInUse => true;
    public bool PreciseLocationEnabled => true;
    public Task<bool> IsLocationPermissionGranted() => Task.FromResult(true);
    public Task<bool> RequestLocationPermission() => Task.FromResult(true);
}
