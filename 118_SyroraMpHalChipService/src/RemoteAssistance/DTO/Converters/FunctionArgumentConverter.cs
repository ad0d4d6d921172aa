/*
 * Translates between the function arguments, chip commands and HIID data used inside the HAL and
 * the transfer objects exchanged over remote assistance, in both directions. Outbound,
 * ToDto(FunctionArgument) dispatches on the argument's runtime type. It hands chip-command
 * arguments to ToDto(ChipCommand) and nested HIID data, instrument details, medium parameters and
 * connection or disconnect options to the private overloads. Outbound calls take an
 * IRemoteNegotiatedVersionProvider, which IsAtLeast reads to choose between transfer versions. The
 * inbound FromDto methods take no provider and accept every transfer version of a type, so a
 * receiver decodes whatever form the peer chose. Null maps to null at every level, and an unmapped
 * type throws NotSupportedException.
 */
using System;
using System.Linq;
using Syrora.MpHal.ChipService.ChipCommands;
using Syrora.MpHal.ChipService.ChipCommands.DeviceDataUpdate;
using Syrora.MpHal.ChipService.ChipCommands.DeviceUpdate;
using Syrora.MpHal.ChipService.RemoteAssistance.DTO.ChipCommands;
using Syrora.MpHal.ChipService.RemoteAssistance.DTO.FunctionArguments;
using Syrora.MpHal.HardwareAbstractionInterfaces;
using HiidData = Syrora.MpHal.HearingInstrumentContracts.HiidData;

namespace Syrora.MpHal.ChipService.RemoteAssistance.DTO.Converters;

/// <summary>
/// Maps the arguments of a remote-assistance function call (and the chip commands and HIID data they
/// carry) to their transfer objects and back. Where a transfer object comes in several versions, the
/// version the two peers negotiated picks the newest one the remote side reads.
/// </summary>
internal static class FunctionArgumentConverter
{
    /// <summary>
    /// SessionType is the only argument in this switch with two transfer forms: v2 once the
    /// negotiated version reaches Release24Q2, and v1 otherwise, including when no version is
    /// known.
    /// </summary>
    public static FunctionArgumentDTOv1 ToDto(FunctionArgument argument, IRemoteNegotiatedVersionProvider versionProvider)
    {
        // The null arm must stay ahead of the default arm, whose message calls argument.GetType()
        // and would throw NullReferenceException on null.
        return argument switch
        {
            null => null,
            ChipCommandFunctionArgument chipCommand => ToDto(chipCommand, versionProvider),
            StringFunctionArgument value => new StringFunctionArgumentDTOv1 { Value = value.Value },
            IntFunctionArgument value => new IntFunctionArgumentDTOv1 { Value = value.Value },
            BooleanFunctionArgument value => new BooleanFunctionArgumentDTOv1 { Value = value.Value },
            ConnectionStateFunctionArgument value => new ConnectionStateFunctionArgumentDTOv1 { Value = value.Value.ToDto() },
            CommunicationStatesFunctionArgument value => new CommunicationStatesFunctionArgumentDTOv1 { Value = value.Value.ToDto() },
            PortScanModeFunctionArgument value => new PortScanModeFunctionArgumentDTOv1 { Value = value.Value.ToDto() },
            ScanningTypeFunctionArgument value => new ScanningTypeFunctionArgumentDTOv1 { Value = value.Value.ToDto() },
            InstrumentDetailsFunctionArgument value => new InstrumentDetailsFunctionArgumentDTOv1 { Value = ToDto(value.Value) },
            MediumParametersFunctionArgument value => new MediumParametersFunctionArgumentDTOv1 { Value = ToDto(value.Value) },
            ConnectionOptionFunctionArgument value => new ConnectionOptionFunctionArgumentDTOv1 { Value = value.Value.ToDto() },
            SessionTypeFunctionArgument value => IsAtLeast(versionProvider, HalVersionMapping.Release24Q2)
                ? new SessionTypeFunctionArgumentDTOv2 { Value = value.Value.ToDtoV2() }
                : new SessionTypeFunctionArgumentDTOv1 { Value = value.Value.ToDtoV1() },
            ConnectionOptionsFunctionArgument value => new ConnectionOptionsFunctionArgumentDTOv1 { Value = ToDto(value.Value) },
            DisconnectOptionsFunctionArgument value => new DisconnectOptionsFunctionArgumentDTOv1 { Value = ToDto(value.Value) },
            _ => throw new NotSupportedException($"Function argument {argument.GetType().Name} has no transfer object."),
        };
    }

    /// <summary>
    /// The version provider is passed on, so the command inside the wrapper gets the same version
    /// choice as any other outbound argument.
    /// </summary>
    public static ChipCommandFunctionArgumentDTOv1 ToDto(ChipCommandFunctionArgument argument, IRemoteNegotiatedVersionProvider versionProvider)
    {
        return argument is null ? null : new ChipCommandFunctionArgumentDTOv1 { Value = ToDto(argument.Value, versionProvider) };
    }

    /// <summary>
    /// Inverse of ToDto(FunctionArgument); both SessionType transfer forms decode to the same
    /// SessionTypeFunctionArgument, through FromDtoV1 or FromDtoV2, so no version provider is
    /// needed.
    /// </summary>
    public static FunctionArgument FromDto(FunctionArgumentDTOv1 dto)
    {
        return dto switch
        {
            null => null,
            ChipCommandFunctionArgumentDTOv1 chipCommand => FromDto(chipCommand),
            StringFunctionArgumentDTOv1 value => new StringFunctionArgument { Value = value.Value },
            IntFunctionArgumentDTOv1 value => new IntFunctionArgument { Value = value.Value },
            BooleanFunctionArgumentDTOv1 value => new BooleanFunctionArgument { Value = value.Value },
            ConnectionStateFunctionArgumentDTOv1 value => new ConnectionStateFunctionArgument { Value = value.Value.FromDto() },
            CommunicationStatesFunctionArgumentDTOv1 value => new CommunicationStatesFunctionArgument { Value = value.Value.FromDto() },
            PortScanModeFunctionArgumentDTOv1 value => new PortScanModeFunctionArgument { Value = value.Value.FromDto() },
            ScanningTypeFunctionArgumentDTOv1 value => new ScanningTypeFunctionArgument { Value = value.Value.FromDto() },
            InstrumentDetailsFunctionArgumentDTOv1 value => new InstrumentDetailsFunctionArgument { Value = FromDto(value.Value) },
            MediumParametersFunctionArgumentDTOv1 value => new MediumParametersFunctionArgument { Value = FromDto(value.Value) },
            ConnectionOptionFunctionArgumentDTOv1 value => new ConnectionOptionFunctionArgument { Value = value.Value.FromDto() },
            SessionTypeFunctionArgumentDTOv1 value => new SessionTypeFunctionArgument { Value = value.Value.FromDtoV1() },
            SessionTypeFunctionArgumentDTOv2 value => new SessionTypeFunctionArgument { Value = value.Value.FromDtoV2() },
            ConnectionOptionsFunctionArgumentDTOv1 value => new ConnectionOptionsFunctionArgument { Value = FromDto(value.Value) },
            DisconnectOptionsFunctionArgumentDTOv1 value => new DisconnectOptionsFunctionArgument { Value = FromDto(value.Value) },
            _ => throw new NotSupportedException($"Transfer object {dto.GetType().Name} is not a known function argument."),
        };
    }

    /// <summary>
    /// A wrapper whose Value is null yields an argument whose Value is null, because
    /// FromDto(ChipCommandDTOv1) maps null to null.
    /// </summary>
    public static ChipCommandFunctionArgument FromDto(ChipCommandFunctionArgumentDTOv1 dto)
    {
        return dto is null ? null : new ChipCommandFunctionArgument { Value = FromDto(dto.Value) };
    }

    /// <summary>
    /// Commands with several transfer versions are sent in the newest version once the remote side
    /// runs Release24Q2 or later, in the first version before.
    /// </summary>
    public static ChipCommandDTOv1 ToDto(ChipCommand chipCommand, IRemoteNegotiatedVersionProvider versionProvider)
    {
        // Evaluated before the switch, so the provider is queried even for a null command or for
        // one with a single transfer form.
        var current = IsAtLeast(versionProvider, HalVersionMapping.Release24Q2);
        // Five commands branch on current. GetFittingSystemData, HIChipCommand and ReadHiid use
        // V2. HICommandPackage and HIConfiguration go straight to V3, so their V2 forms are not
        // chosen here, though FromDto still reads them. The default arm names the command by
        // chipCommand.Name rather than by its type.
        return chipCommand switch
        {
            null => null,
            ActionChipCommand command => command.ToDto(),
            ApplyDeviceDataUpdatePackageChipCommand command => command.ToDto(),
            ApplyDeviceUpdatePackageChipCommand command => command.ToDto(),
            BootIntoApplicationChipCommand command => command.ToDto(),
            ChangeModeChipCommand command => command.ToDto(),
            ChipParameterChipCommand command => command.ToDto(),
            ClearEusChipCommand command => command.ToDto(),
            ConfirmDeviceUpdateChipCommand command => command.ToDto(),
            ControlledStateTimeoutChipCommand command => command.ToDto(),
            DetectInfoChipCommand command => command.ToDto(),
            GetCurrentDeviceDataUpdatePackageChipCommand command => command.ToDto(),
            GetDeviceDataUpdateStatusChipCommand command => command.ToDto(),
            GetEusScopesChipCommand command => command.ToDto(),
            GetFittingSystemDataChipCommand command => current ? command.ToDtoV2() : command.ToDtoV1(),
            GetKeyIdChipCommand command => command.ToDto(),
            GetProgramChipCommand command => command.ToDto(),
            GetRssiChipCommand command => command.ToDto(),
            HIChipCommand command => current ? command.ToDtoV2() : command.ToDtoV1(),
            HICommandPackageChipCommand command => current ? command.ToDtoV3() : command.ToDtoV1(),
            HIConfigurationChipCommand command => current ? command.ToDtoV3() : command.ToDtoV1(),
            IdentifyChipCommand command => command.ToDto(),
            InitializeDeviceUpdateSessionChipCommand command => command.ToDto(),
            KeepAliveDeviceUpdateChipCommand command => command.ToDto(),
            ProgramChangeChipCommand command => command.ToDto(),
            ReadHiidChipCommand command => current ? command.ToDtoV2() : command.ToDtoV1(),
            ReadRawBinaryChipCommand command => command.ToDto(),
            ResetChipCommand command => command.ToDto(),
            ServiceDiscoveryChipCommand command => command.ToDto(),
            SideRecognitionBeepsChipCommand command => command.ToDto(),
            UpdateBondingChipCommand command => command.ToDto(),
            WriteHiidChipCommand command => command.ToDto(),
            _ => throw new NotSupportedException($"Chip command {chipCommand.Name} cannot be sent to a remote peer."),
        };
    }

    /// <summary>
    /// Decoding does not consult the negotiated version: every transfer version of a command has
    /// its own arm. EventChipCommandDTOv1 has an arm here but ToDto lists no matching command type,
    /// so this mapping reads one more transfer type than it writes.
    /// </summary>
    public static ChipCommand FromDto(ChipCommandDTOv1 dto)
    {
        // The null arm must stay first, since the default arm's message calls dto.GetType(), which
        // would throw on null.
        return dto switch
        {
            null => null,
            ActionChipCommandDTOv1 command => command.FromDto(),
            ApplyDeviceDataUpdatePackageChipCommandDTOv1 command => command.FromDto(),
            ApplyDeviceUpdatePackageChipCommandDTOv1 command => command.FromDto(),
            BootIntoApplicationChipCommandDTOv1 command => command.FromDto(),
            ChangeModeChipCommandDTOv1 command => command.FromDto(),
            ChipParameterChipCommandDTOv1 command => command.FromDto(),
            ClearEusChipCommandDTOv1 command => command.FromDto(),
            ConfirmDeviceUpdateChipCommandDTOv1 command => command.FromDto(),
            ControlledStateTimeoutChipCommandDTOv1 command => command.FromDto(),
            DetectInfoChipCommandDTOv1 command => command.FromDto(),
            EventChipCommandDTOv1 command => command.FromDto(),
            GetCurrentDeviceDataUpdatePackageChipCommandDTOv1 command => command.FromDto(),
            GetDeviceDataUpdateStatusChipCommandDTOv1 command => command.FromDto(),
            GetEusScopesChipCommandDTOv1 command => command.FromDto(),
            GetFittingSystemDataChipCommandDTOv1 command => command.FromDto(),
            GetFittingSystemDataChipCommandDTOv2 command => command.FromDto(),
            GetKeyIdChipCommandDTOv1 command => command.FromDto(),
            GetProgramChipCommandDTOv1 command => command.FromDto(),
            GetRssiChipCommandDTOv1 command => command.FromDto(),
            HIChipCommandDTOv1 command => command.FromDto(),
            HIChipCommandDTOv2 command => command.FromDto(),
            HICommandPackageChipCommandDTOv1 command => command.FromDto(),
            HICommandPackageChipCommandDTOv2 command => command.FromDto(),
            HICommandPackageChipCommandDTOv3 command => command.FromDto(),
            HIConfigurationChipCommandDTOv1 command => command.FromDto(),
            HIConfigurationChipCommandDTOv2 command => command.FromDto(),
            HIConfigurationChipCommandDTOv3 command => command.FromDto(),
            IdentifyChipCommandDTOv1 command => command.FromDto(),
            InitializeDeviceUpdateSessionChipCommandDTOv1 command => command.FromDto(),
            KeepAliveDeviceUpdateChipCommandDTOv1 command => command.FromDto(),
            ProgramChangeChipCommandDTOv1 command => command.FromDto(),
            ReadHiidChipCommandDTOv1 command => command.FromDto(),
            ReadHiidChipCommandDTOv2 command => command.FromDto(),
            ReadRawBinaryChipCommandDTOv1 command => command.FromDto(),
            ResetChipCommandDTOv1 command => command.FromDto(),
            ServiceDiscoveryChipCommandDTOv1 command => command.FromDto(),
            SideRecognitionBeepsChipCommandDTOv1 command => command.FromDto(),
            UpdateBondingChipCommandDTOv1 command => command.FromDto(),
            WriteHiidChipCommandDTOv1 command => command.FromDto(),
            _ => throw new NotSupportedException($"Transfer object {dto.GetType().Name} is not a known chip command."),
        };
    }

    /// <summary>
    /// Version travels as its string form and Properties as a new Dictionary built with
    /// ToDictionary, which throws ArgumentException if the source yields the same key twice; a null
    /// Version or Properties stays null. For example, Version 1.2.3 is sent as "1.2.3".
    /// </summary>
    public static HiidDataDTOv1 ToDto(HiidData hiidData)
    {
        return hiidData is null
            ? null
            : new HiidDataDTOv1
            {
                Version = hiidData.Version?.ToString(),
                Properties = hiidData.Properties?.ToDictionary(p => p.Key, p => p.Value),
            };
    }

    /// <summary>
    /// Version.Parse turns "1.2.3" back into 1.2.3 and throws on a string it cannot parse, failing
    /// the enclosing conversion; Properties is assigned as received, without the ToDictionary step
    /// used outbound.
    /// </summary>
    public static HiidData FromDto(HiidDataDTOv1 dto)
    {
        return dto is null
            ? null
            : new HiidData
            {
                Version = dto.Version is null ? null : Version.Parse(dto.Version),
                Properties = dto.Properties,
            };
    }

    /// <summary>
    /// HiidData goes through ToDto(HiidData) and DetectInformation is rebuilt with ToDictionary,
    /// both staying null when the source is null; the flags, target uid and application id copy
    /// straight across.
    /// </summary>
    private static InstrumentDetailsDTOv1 ToDto(InstrumentDetails details)
    {
        return details is null
            ? null
            : new InstrumentDetailsDTOv1
            {
                IsBonded = details.IsBonded,
                IsInstrumentMuted = details.IsInstrumentMuted,
                EsPlatformTargetUid = details.EsPlatformTargetUid,
                HiidData = ToDto(details.HiidData),
                DetectInformation = details.DetectInformation?.ToDictionary(p => p.Key, p => p.Value),
                IsWfuInstrument = details.IsWfuInstrument,
                ExecutingApplicationId = details.ExecutingApplicationId,
            };
    }

    /// <summary>
    /// Mirrors the outbound mapping: HiidData is parsed through FromDto(HiidDataDTOv1) and
    /// DetectInformation is assigned as received.
    /// </summary>
    private static InstrumentDetails FromDto(InstrumentDetailsDTOv1 dto)
    {
        return dto is null
            ? null
            : new InstrumentDetails
            {
                IsBonded = dto.IsBonded,
                IsInstrumentMuted = dto.IsInstrumentMuted,
                EsPlatformTargetUid = dto.EsPlatformTargetUid,
                HiidData = FromDto(dto.HiidData),
                DetectInformation = dto.DetectInformation,
                IsWfuInstrument = dto.IsWfuInstrument,
                ExecutingApplicationId = dto.ExecutingApplicationId,
            };
    }

    /// <summary>
    /// Field-for-field copy of the four medium settings; no value is converted or range-checked.
    /// </summary>
    private static MediumParametersDTOv1 ToDto(MediumParameters parameters)
    {
        return parameters is null
            ? null
            : new MediumParametersDTOv1
            {
                AdvertisementProcessDelay = parameters.AdvertisementProcessDelay,
                DetectionTimeout = parameters.DetectionTimeout,
                SupportsWireless = parameters.SupportsWireless,
                MaxConnectionsWhileDetecting = parameters.MaxConnectionsWhileDetecting,
            };
    }

    /// <summary>
    /// Field-for-field inverse of ToDto(MediumParameters).
    /// </summary>
    private static MediumParameters FromDto(MediumParametersDTOv1 dto)
    {
        return dto is null
            ? null
            : new MediumParameters
            {
                AdvertisementProcessDelay = dto.AdvertisementProcessDelay,
                DetectionTimeout = dto.DetectionTimeout,
                SupportsWireless = dto.SupportsWireless,
                MaxConnectionsWhileDetecting = dto.MaxConnectionsWhileDetecting,
            };
    }

    /// <summary>
    /// TargetHiid goes through ToDto(HiidData), so its Version reaches the peer as a string; the
    /// other four fields copy across unchanged.
    /// </summary>
    private static ConnectionOptionsDTOv1 ToDto(ConnectionOptions options)
    {
        return options is null
            ? null
            : new ConnectionOptionsDTOv1
            {
                EnterLocked = options.EnterLocked,
                EnterHighSpeedProgrammingMode = options.EnterHighSpeedProgrammingMode,
                UpdateToken = options.UpdateToken,
                TargetHiid = ToDto(options.TargetHiid),
                KeepSopiSession = options.KeepSopiSession,
            };
    }

    /// <summary>
    /// TargetHiid is decoded with FromDto(HiidDataDTOv1), so a malformed version string inside it
    /// throws here.
    /// </summary>
    private static ConnectionOptions FromDto(ConnectionOptionsDTOv1 dto)
    {
        return dto is null
            ? null
            : new ConnectionOptions
            {
                EnterLocked = dto.EnterLocked,
                EnterHighSpeedProgrammingMode = dto.EnterHighSpeedProgrammingMode,
                UpdateToken = dto.UpdateToken,
                TargetHiid = FromDto(dto.TargetHiid),
                KeepSopiSession = dto.KeepSopiSession,
            };
    }

    /// <summary>
    /// ConnectionTypes has to be converted before the transfer object exists because it is a
    /// constructor argument; the flags and update token are set afterwards through the initializer.
    /// </summary>
    private static DisconnectOptionsDTOv1 ToDto(DisconnectOptions options)
    {
        return options is null
            ? null
            : new DisconnectOptionsDTOv1(options.ConnectionTypes.ToDto())
            {
                DisconnectFlags = options.DisconnectFlags.ToDto(),
                UpdateToken = options.UpdateToken,
            };
    }

    /// <summary>
    /// DisconnectOptions receives the converted ConnectionTypes in its constructor, then
    /// DisconnectFlags and UpdateToken through the initializer.
    /// </summary>
    private static DisconnectOptions FromDto(DisconnectOptionsDTOv1 dto)
    {
        return dto is null
            ? null
            : new DisconnectOptions(dto.ConnectionTypes.FromDto())
            {
                DisconnectFlags = dto.DisconnectFlags.FromDto(),
                UpdateToken = dto.UpdateToken,
            };
    }

    /// <summary>
    /// Returns false when the provider is null or reports no negotiated version, so outbound
    /// conversion then uses the v1 forms.
    /// </summary>
    private static bool IsAtLeast(IRemoteNegotiatedVersionProvider versionProvider, Version version)
    {
        // Version compares component by component, so an equal version counts as reached and 2.1
        // is below 2.10.
        return versionProvider?.GetNegotiatedVersion() is { } negotiated && negotiated >= version;
    }
}
