/*
 * Translates between the service's internal enum values and the versioned transfer enums (DTOv1,
 * DTOv2) used by the remote-assistance layer, in both directions. Every method is a C# extension
 * on its source enum, so callers write value.ToDto() or dto.FromDto(), and the compiler picks the
 * overload from the receiver's static type. Each conversion is a switch expression that matches
 * members by name rather than casting the number, so the two enums may number their members
 * differently without changing the result. Where one internal enum has two outbound transfer
 * versions, the methods carry a V1 or V2 suffix, because C# cannot overload on return type alone.
 * Apart from the two ErrorId outbound methods, any value with no arm in a switch ends in an
 * ArgumentOutOfRangeException that carries the parameter name and the rejected value; this
 * includes an integer cast into the enum type.
 */
using System;
using Syrora.MpHal.ChipService.ChipCommands;
using Syrora.MpHal.MediumService;

namespace Syrora.MpHal.ChipService.RemoteAssistance.DTO.Converters
{
  /// <summary>
  /// The class is static and internal, so these extensions are visible only inside this assembly.
  /// It has no fields, so each result depends only on the argument and the methods need no
  /// particular call order.
  /// </summary>
  internal static class EnumConverter
  {
    #region ScanningType

    /// <summary>
    /// Maps the two scanning modes one to one; for example, ScanningType.Timed becomes
    /// ScanningTypeDTOv1.Timed. If a member is added to ScanningType without an arm here,
    /// converting that member throws.
    /// </summary>
    public static ScanningTypeDTOv1 ToDto(this ScanningType dataModel)
    {
      // The discard arm passes nameof(dataModel) as ParamName and the rejected value as
      // ActualValue, so the exception shows which member had no transfer counterpart.
      return dataModel switch
      {
        ScanningType.Deterministic => ScanningTypeDTOv1.Deterministic,
        ScanningType.Timed => ScanningTypeDTOv1.Timed,
        _ => throw new ArgumentOutOfRangeException(nameof(dataModel), dataModel, null)
      };
    }

    /// <summary>
    /// Inverse of the method above: ToDto followed by FromDto returns the starting value for both
    /// members. A dto outside the two named members, such as (ScanningTypeDTOv1)7, reaches the
    /// discard and throws instead of being returned.
    /// </summary>
    public static ScanningType FromDto(this ScanningTypeDTOv1 dto)
    {
      return dto switch
      {
        ScanningTypeDTOv1.Deterministic => ScanningType.Deterministic,
        ScanningTypeDTOv1.Timed => ScanningType.Timed,
        _ => throw new ArgumentOutOfRangeException(nameof(dto), dto, null)
      };
    }

    #endregion

    #region SessionType

    /// <summary>
    /// Version-1 form of a session type. V1 has Shared where V2 has Interactive, so
    /// SessionType.Interactive has no arm here and passing it throws ArgumentOutOfRangeException.
    /// </summary>
    public static SessionTypeDTOv1 ToDtoV1(this SessionType dataModel)
    {
      return dataModel switch
      {
        SessionType.None => SessionTypeDTOv1.None,
        SessionType.Exclusive => SessionTypeDTOv1.Exclusive,
        SessionType.ExclusiveWrite => SessionTypeDTOv1.ExclusiveWrite,
        SessionType.Shared => SessionTypeDTOv1.Shared,
        SessionType.ReadOnly => SessionTypeDTOv1.ReadOnly,
        SessionType.DeviceUpdate => SessionTypeDTOv1.DeviceUpdate,
        SessionType.Dfi => SessionTypeDTOv1.Dfi,
        SessionType.FirmwareImageWrite => SessionTypeDTOv1.FirmwareImageWrite,
        _ => throw new ArgumentOutOfRangeException(nameof(dataModel), dataModel, null)
      };
    }

    /// <summary>
    /// Version-2 form with the same eight arms, except that Interactive replaces Shared, so
    /// SessionType.Shared.ToDtoV2() throws. Of the members listed, only None, Exclusive,
    /// ExclusiveWrite, ReadOnly, DeviceUpdate, Dfi and FirmwareImageWrite convert under both
    /// versions.
    /// </summary>
    public static SessionTypeDTOv2 ToDtoV2(this SessionType dataModel)
    {
      return dataModel switch
      {
        SessionType.None => SessionTypeDTOv2.None,
        SessionType.Exclusive => SessionTypeDTOv2.Exclusive,
        SessionType.ExclusiveWrite => SessionTypeDTOv2.ExclusiveWrite,
        SessionType.Interactive => SessionTypeDTOv2.Interactive,
        SessionType.ReadOnly => SessionTypeDTOv2.ReadOnly,
        SessionType.DeviceUpdate => SessionTypeDTOv2.DeviceUpdate,
        SessionType.Dfi => SessionTypeDTOv2.Dfi,
        SessionType.FirmwareImageWrite => SessionTypeDTOv2.FirmwareImageWrite,
        _ => throw new ArgumentOutOfRangeException(nameof(dataModel), dataModel, null)
      };
    }

    /// <summary>
    /// Inverse of ToDtoV1: SessionTypeDTOv1.Shared comes back as SessionType.Shared, so a value
    /// read over V1 and then sent with ToDtoV2 throws. Listing None last does not change any
    /// result, because each arm matches a distinct constant.
    /// </summary>
    public static SessionType FromDtoV1(this SessionTypeDTOv1 dto)
    {
      return dto switch
      {
        SessionTypeDTOv1.Exclusive => SessionType.Exclusive,
        SessionTypeDTOv1.ExclusiveWrite => SessionType.ExclusiveWrite,
        SessionTypeDTOv1.Shared => SessionType.Shared,
        SessionTypeDTOv1.ReadOnly => SessionType.ReadOnly,
        SessionTypeDTOv1.DeviceUpdate => SessionType.DeviceUpdate,
        SessionTypeDTOv1.Dfi => SessionType.Dfi,
        SessionTypeDTOv1.FirmwareImageWrite => SessionType.FirmwareImageWrite,
        SessionTypeDTOv1.None => SessionType.None,
        _ => throw new ArgumentOutOfRangeException(nameof(dto), dto, null)
      };
    }

    /// <summary>
    /// Inverse of ToDtoV2; for each of the eight V2 members x, FromDtoV2(x).ToDtoV2() returns x.
    /// The readers for HIConfigurationPersistanceOption and ErrorId share the name FromDto and are
    /// told apart by parameter type. The session readers instead carry a version suffix, so the
    /// caller names the version that matches the payload.
    /// </summary>
    public static SessionType FromDtoV2(this SessionTypeDTOv2 dto)
    {
      return dto switch
      {
        SessionTypeDTOv2.Exclusive => SessionType.Exclusive,
        SessionTypeDTOv2.ExclusiveWrite => SessionType.ExclusiveWrite,
        SessionTypeDTOv2.Interactive => SessionType.Interactive,
        SessionTypeDTOv2.ReadOnly => SessionType.ReadOnly,
        SessionTypeDTOv2.DeviceUpdate => SessionType.DeviceUpdate,
        SessionTypeDTOv2.Dfi => SessionType.Dfi,
        SessionTypeDTOv2.FirmwareImageWrite => SessionType.FirmwareImageWrite,
        SessionTypeDTOv2.None => SessionType.None,
        _ => throw new ArgumentOutOfRangeException(nameof(dto), dto, null)
      };
    }

    #endregion

    #region Connection Status Updated Event

    /// <summary>
    /// Maps the six connection states one to one by name. A new ConnectionState member makes this
    /// method throw until an arm is added here and in FromDto below.
    /// </summary>
    public static ConnectionStateDTOv1 ToDto(this ConnectionState dataModel)
    {
      return dataModel switch
      {
        ConnectionState.Connected => ConnectionStateDTOv1.Connected,
        ConnectionState.Interactive => ConnectionStateDTOv1.Interactive,
        ConnectionState.Uninitialized => ConnectionStateDTOv1.Uninitialized,
        ConnectionState.Error => ConnectionStateDTOv1.Error,
        ConnectionState.Disconnecting => ConnectionStateDTOv1.Disconnecting,
        ConnectionState.Closing => ConnectionStateDTOv1.Closing,

        _ => throw new ArgumentOutOfRangeException(nameof(dataModel), dataModel, null)
      };
    }

    /// <summary>
    /// Inverse of the method above over the same six states. A dto number with no named member
    /// throws here instead of becoming an unnamed ConnectionState.
    /// </summary>
    public static ConnectionState FromDto(this ConnectionStateDTOv1 dto)
    {
      return dto switch
      {
        ConnectionStateDTOv1.Connected => ConnectionState.Connected,
        ConnectionStateDTOv1.Interactive => ConnectionState.Interactive,
        ConnectionStateDTOv1.Uninitialized => ConnectionState.Uninitialized,
        ConnectionStateDTOv1.Error => ConnectionState.Error,
        ConnectionStateDTOv1.Disconnecting => ConnectionState.Disconnecting,
        ConnectionStateDTOv1.Closing => ConnectionState.Closing,
        _ => throw new ArgumentOutOfRangeException(nameof(dto), dto, null)
      };
    }

    #endregion

    #region ConnectionOption

    /// <summary>
    /// Maps the two connection options one to one; ConnectionOption.Exclusive becomes
    /// ConnectionOptionDTOv1.Exclusive, and any other value throws.
    /// </summary>
    public static ConnectionOptionDTOv1 ToDto(this ConnectionOption dataModel)
    {
      return dataModel switch
      {
        ConnectionOption.Exclusive => ConnectionOptionDTOv1.Exclusive,
        ConnectionOption.Interactive => ConnectionOptionDTOv1.Interactive,
        _ => throw new ArgumentOutOfRangeException(nameof(dataModel), dataModel, null)
      };
    }

    /// <summary>
    /// Inverse of the option mapping. It shares the name FromDto with most readers in this class,
    /// and overload resolution on the DTO parameter type selects this one.
    /// </summary>
    public static ConnectionOption FromDto(this ConnectionOptionDTOv1 dto)
    {
      return dto switch
      {
        ConnectionOptionDTOv1.Exclusive => ConnectionOption.Exclusive,
        ConnectionOptionDTOv1.Interactive => ConnectionOption.Interactive,
        _ => throw new ArgumentOutOfRangeException(nameof(dto), dto, null)
      };
    }

    #endregion

    #region ConnectionTypes

    //Intentionally no V2 version, they are identical 
    public static ConnectionTypesDTOv1 ToDto(this ConnectionTypes dataModel)
    {
      // Normal, DeviceUpdate and DeviceInitialize map by name; any other ConnectionTypes value
      // throws.
      return dataModel switch
      {
        ConnectionTypes.Normal => ConnectionTypesDTOv1.Normal,
        ConnectionTypes.DeviceUpdate => ConnectionTypesDTOv1.DeviceUpdate,
        ConnectionTypes.DeviceInitialize => ConnectionTypesDTOv1.DeviceInitialize,
        _ => throw new ArgumentOutOfRangeException(nameof(dataModel), dataModel, null)
      };
    }

    /// <summary>
    /// Inverse of the three-member mapping above; both directions use the same DTOv1 type, so a
    /// round trip returns the starting value.
    /// </summary>
    public static ConnectionTypes FromDto(this ConnectionTypesDTOv1 dto)
    {
      return dto switch
      {
        ConnectionTypesDTOv1.Normal => ConnectionTypes.Normal,
        ConnectionTypesDTOv1.DeviceUpdate => ConnectionTypes.DeviceUpdate,
        ConnectionTypesDTOv1.DeviceInitialize => ConnectionTypes.DeviceInitialize,
        _ => throw new ArgumentOutOfRangeException(nameof(dto), dto, null)
      };
    }

    #endregion

    #region PortScanMode

    /// <summary>
    /// Discover, AlreadyBonded and ConnectedInstruments map one to one. A scan mode added later
    /// throws until it gets an arm here and in FromDto below.
    /// </summary>
    public static PortScanModeDTOv1 ToDto(this PortScanMode dataModel)
    {
      return dataModel switch
      {
        PortScanMode.Discover => PortScanModeDTOv1.Discover,
        PortScanMode.AlreadyBonded => PortScanModeDTOv1.AlreadyBonded,
        PortScanMode.ConnectedInstruments => PortScanModeDTOv1.ConnectedInstruments,
        _ => throw new ArgumentOutOfRangeException(nameof(dataModel), dataModel, null)
      };
    }

    /// <summary>
    /// Inverse over the same three scan modes; a dto value with no named member throws instead of
    /// being returned.
    /// </summary>
    public static PortScanMode FromDto(this PortScanModeDTOv1 dto)
    {
      return dto switch
      {
        PortScanModeDTOv1.Discover => PortScanMode.Discover,
        PortScanModeDTOv1.AlreadyBonded => PortScanMode.AlreadyBonded,
        PortScanModeDTOv1.ConnectedInstruments => PortScanMode.ConnectedInstruments,
        _ => throw new ArgumentOutOfRangeException(nameof(dto), dto, null)
      };
    }

    #endregion

    #region HIConfigurationPersistanceOption

    /// <summary>
    /// Unlike the other pairs, the V1 names differ from the internal ones:
    /// AudibleAndBackgroundPersist is sent as Audible, and AudibleAndInstantlyPersist as
    /// AudibleAndPersisted. AudibleOnly and PersistOnly have no V1 member, so passing either throws
    /// ArgumentOutOfRangeException.
    /// </summary>
    public static HIConfigurationPersistanceOptionDTOv1 ToDtoV1(this HIConfigurationPersistanceOption dataModel)
    {
      return dataModel switch
      {
        HIConfigurationPersistanceOption.AudibleAndBackgroundPersist => HIConfigurationPersistanceOptionDTOv1.Audible,
        HIConfigurationPersistanceOption.AudibleAndInstantlyPersist => HIConfigurationPersistanceOptionDTOv1.AudibleAndPersisted,
        _ => throw new ArgumentOutOfRangeException(nameof(dataModel), dataModel, null),
      };
    }

    /// <summary>
    /// Version-2 form, with all four options mapped by matching name. Within this class, this is
    /// the only outbound conversion that accepts AudibleOnly and PersistOnly.
    /// </summary>
    public static HIConfigurationPersistanceOptionDTOv2 ToDtoV2(this HIConfigurationPersistanceOption dataModel)
    {
      return dataModel switch
      {
        HIConfigurationPersistanceOption.AudibleAndBackgroundPersist => HIConfigurationPersistanceOptionDTOv2.AudibleAndBackgroundPersist,
        HIConfigurationPersistanceOption.AudibleAndInstantlyPersist => HIConfigurationPersistanceOptionDTOv2.AudibleAndInstantlyPersist,
        HIConfigurationPersistanceOption.AudibleOnly => HIConfigurationPersistanceOptionDTOv2.AudibleOnly,
        HIConfigurationPersistanceOption.PersistOnly => HIConfigurationPersistanceOptionDTOv2.PersistOnly,

        _ => throw new ArgumentOutOfRangeException(nameof(dataModel), dataModel, null)
      };
    }

    /// <summary>
    /// Reverses ToDtoV1: Audible becomes AudibleAndBackgroundPersist, and AudibleAndPersisted
    /// becomes AudibleAndInstantlyPersist. Traced: Audible arrives, becomes
    /// AudibleAndBackgroundPersist internally, and ToDtoV2 would send that on as
    /// AudibleAndBackgroundPersist.
    /// </summary>
    public static HIConfigurationPersistanceOption FromDto(this HIConfigurationPersistanceOptionDTOv1 dto)
    {
      return dto switch
      {
        HIConfigurationPersistanceOptionDTOv1.Audible => HIConfigurationPersistanceOption.AudibleAndBackgroundPersist,
        HIConfigurationPersistanceOptionDTOv1.AudibleAndPersisted => HIConfigurationPersistanceOption.AudibleAndInstantlyPersist,
        _ => throw new ArgumentOutOfRangeException(nameof(dto), dto, null),
      };
    }

    /// <summary>
    /// V2 overload of FromDto. The compiler chooses between this and the V1 overload from the dto's
    /// static type, so the version is set by the DTO enum the payload was read into.
    /// </summary>
    public static HIConfigurationPersistanceOption FromDto(this HIConfigurationPersistanceOptionDTOv2 dto)
    {
      return dto switch
      {
        HIConfigurationPersistanceOptionDTOv2.AudibleAndBackgroundPersist => HIConfigurationPersistanceOption.AudibleAndBackgroundPersist,
        HIConfigurationPersistanceOptionDTOv2.AudibleAndInstantlyPersist => HIConfigurationPersistanceOption.AudibleAndInstantlyPersist,
        HIConfigurationPersistanceOptionDTOv2.AudibleOnly => HIConfigurationPersistanceOption.AudibleOnly,
        HIConfigurationPersistanceOptionDTOv2.PersistOnly => HIConfigurationPersistanceOption.PersistOnly,

        _ => throw new ArgumentOutOfRangeException(nameof(dto), dto, null)
      };
    }

    #endregion

    #region ValueFormat

    //Intentionally no V2 version, they are identical 
    public static ValueFormatDTOv1 ToDto(this ValueFormat dataModel)
    {
      // Primitive, Converted and Enumeration map by name; any other ValueFormat throws.
      return dataModel switch
      {
        ValueFormat.Primitive => ValueFormatDTOv1.Primitive,
        ValueFormat.Converted => ValueFormatDTOv1.Converted,
        ValueFormat.Enumeration => ValueFormatDTOv1.Enumeration,

        _ => throw new ArgumentOutOfRangeException(nameof(dataModel), dataModel, null)
      };
    }

    /// <summary>
    /// Inverse over the same three value formats; a dto outside them throws.
    /// </summary>
    public static ValueFormat FromDto(this ValueFormatDTOv1 dto)
    {
      return dto switch
      {
        ValueFormatDTOv1.Primitive => ValueFormat.Primitive,
        ValueFormatDTOv1.Converted => ValueFormat.Converted,
        ValueFormatDTOv1.Enumeration => ValueFormat.Enumeration,
        _ => throw new ArgumentOutOfRangeException(nameof(dto), dto, null)
      };
    }

    #endregion

    #region MemoryAction

    //Intentionally no V2 version, they are identical 
    public static MemoryActionDTOv1 ToDto(this MemoryAction dataModel)
    {
      // Read, Write and ReadChipCache map by name; any other MemoryAction throws instead of being
      // sent under another member.
      return dataModel switch
      {
        MemoryAction.Read => MemoryActionDTOv1.Read,
        MemoryAction.Write => MemoryActionDTOv1.Write,
        MemoryAction.ReadChipCache => MemoryActionDTOv1.ReadChipCache,

        _ => throw new ArgumentOutOfRangeException(nameof(dataModel), dataModel, null)
      };
    }

    /// <summary>
    /// Inverse of the memory-action mapping. Because the arms match by name, a DTO whose numbering
    /// differs from MemoryAction still yields the action with the same name.
    /// </summary>
    public static MemoryAction FromDto(this MemoryActionDTOv1 dto)
    {
      return dto switch
      {
        MemoryActionDTOv1.Read => MemoryAction.Read,
        MemoryActionDTOv1.Write => MemoryAction.Write,
        MemoryActionDTOv1.ReadChipCache => MemoryAction.ReadChipCache,
        _ => throw new ArgumentOutOfRangeException(nameof(dto), dto, null)
      };
    }

    #endregion

    #region MemoryDestination

    //Intentionally no V2 version, they are identical 
    public static MemoryDestinationDTOv1 ToDto(this MemoryDestination dataModel)
    {
      // The four destinations map by name. NotSpecified is sent as its own member and is not
      // treated as a missing value.
      return dataModel switch
      {
        MemoryDestination.NotSpecified => MemoryDestinationDTOv1.NotSpecified,
        MemoryDestination.Ram => MemoryDestinationDTOv1.Ram,
        MemoryDestination.Nvram => MemoryDestinationDTOv1.Nvram,
        MemoryDestination.Both => MemoryDestinationDTOv1.Both,

        _ => throw new ArgumentOutOfRangeException(nameof(dataModel), dataModel, null)
      };
    }

    /// <summary>
    /// Inverse of the destination mapping; for example, Both comes back as MemoryDestination.Both
    /// and NotSpecified as NotSpecified.
    /// </summary>
    public static MemoryDestination FromDto(this MemoryDestinationDTOv1 dto)
    {
      return dto switch
      {
        MemoryDestinationDTOv1.NotSpecified => MemoryDestination.NotSpecified,
        MemoryDestinationDTOv1.Ram => MemoryDestination.Ram,
        MemoryDestinationDTOv1.Nvram => MemoryDestination.Nvram,
        MemoryDestinationDTOv1.Both => MemoryDestination.Both,
        _ => throw new ArgumentOutOfRangeException(nameof(dto), dto, null)
      };
    }

    #endregion

    #region ProgramSlot

    // Intentionally no V2 version, they are identical
    public static ProgramSlotDTOv1 ToDto(this ProgramSlot dataModel)
    {
      // ActualSlot plus P1 to P8, nine members in all, map by name, so ProgramSlot.P3 becomes
      // ProgramSlotDTOv1.P3 whatever number each enum gives it. Any other slot value throws.
      return dataModel switch
      {
        ProgramSlot.ActualSlot => ProgramSlotDTOv1.ActualSlot,
        ProgramSlot.P1 => ProgramSlotDTOv1.P1,
        ProgramSlot.P2 => ProgramSlotDTOv1.P2,
        ProgramSlot.P3 => ProgramSlotDTOv1.P3,
        ProgramSlot.P4 => ProgramSlotDTOv1.P4,
        ProgramSlot.P5 => ProgramSlotDTOv1.P5,
        ProgramSlot.P6 => ProgramSlotDTOv1.P6,
        ProgramSlot.P7 => ProgramSlotDTOv1.P7,
        ProgramSlot.P8 => ProgramSlotDTOv1.P8,

        _ => throw new ArgumentOutOfRangeException(nameof(dataModel), dataModel, null)
      };
    }

    /// <summary>
    /// Inverse over the same nine slots; a slot number cast to the DTO enum with no named member
    /// throws.
    /// </summary>
    public static ProgramSlot FromDto(this ProgramSlotDTOv1 dto)
    {
      return dto switch
      {
        ProgramSlotDTOv1.ActualSlot => ProgramSlot.ActualSlot,
        ProgramSlotDTOv1.P1 => ProgramSlot.P1,
        ProgramSlotDTOv1.P2 => ProgramSlot.P2,
        ProgramSlotDTOv1.P3 => ProgramSlot.P3,
        ProgramSlotDTOv1.P4 => ProgramSlot.P4,
        ProgramSlotDTOv1.P5 => ProgramSlot.P5,
        ProgramSlotDTOv1.P6 => ProgramSlot.P6,
        ProgramSlotDTOv1.P7 => ProgramSlot.P7,
        ProgramSlotDTOv1.P8 => ProgramSlot.P8,
        _ => throw new ArgumentOutOfRangeException(nameof(dto), dto, null)
      };
    }

    #endregion

    #region HiApplicationId

    // Intentionally no V2 version, they are identical
    public static HiApplicationIdDTOv1 ToDto(this HiApplicationId dataModel)
    {
      // Primary and Maintenance map by name; any other HiApplicationId throws.
      return dataModel switch
      {
        HiApplicationId.Primary => HiApplicationIdDTOv1.Primary,
        HiApplicationId.Maintenance => HiApplicationIdDTOv1.Maintenance,

        _ => throw new ArgumentOutOfRangeException(nameof(dataModel), dataModel, null)
      };
    }

    /// <summary>
    /// Inverse over Primary and Maintenance; any other dto value throws.
    /// </summary>
    public static HiApplicationId FromDto(this HiApplicationIdDTOv1 dto)
    {
      return dto switch
      {
        HiApplicationIdDTOv1.Primary => HiApplicationId.Primary,
        HiApplicationIdDTOv1.Maintenance => HiApplicationId.Maintenance,
        _ => throw new ArgumentOutOfRangeException(nameof(dto), dto, null)
      };
    }

    #endregion

    #region BondingOption

    // Intentionally no V2 version, they are identical
    public static BondingOptionDTOv1 ToDto(this BondingOption dataModel)
    {
      // Create and Remove map by name; any other BondingOption throws.
      return dataModel switch
      {
        BondingOption.Create => BondingOptionDTOv1.Create,
        BondingOption.Remove => BondingOptionDTOv1.Remove,

        _ => throw new ArgumentOutOfRangeException(nameof(dataModel), dataModel, null)
      };
    }

    /// <summary>
    /// Inverse over Create and Remove; an undefined dto value throws instead of defaulting to
    /// either action.
    /// </summary>
    public static BondingOption FromDto(this BondingOptionDTOv1 dto)
    {
      return dto switch
      {
        BondingOptionDTOv1.Create => BondingOption.Create,
        BondingOptionDTOv1.Remove => BondingOption.Remove,
        _ => throw new ArgumentOutOfRangeException(nameof(dto), dto, null)
      };
    }

    #endregion

    #region ResetOption

    //Intentionally no V2 version, they are identical 
    public static ResetOptionDTOv1 ToDto(this ResetOption dataModel)
    {
      // Soft, SoftSilent, Hard and Reestablish map by name; anything else throws instead of being
      // sent as a different kind of reset.
      return dataModel switch
      {
        ResetOption.Soft => ResetOptionDTOv1.Soft,
        ResetOption.SoftSilent => ResetOptionDTOv1.SoftSilent,
        ResetOption.Hard => ResetOptionDTOv1.Hard,
        ResetOption.Reestablish => ResetOptionDTOv1.Reestablish,

        _ => throw new ArgumentOutOfRangeException(nameof(dataModel), dataModel, null)
      };
    }

    /// <summary>
    /// Inverse over the four reset options; an unknown dto value throws instead of falling back to
    /// any of them.
    /// </summary>
    public static ResetOption FromDto(this ResetOptionDTOv1 dto)
    {
      return dto switch
      {
        ResetOptionDTOv1.Soft => ResetOption.Soft,
        ResetOptionDTOv1.SoftSilent => ResetOption.SoftSilent,
        ResetOptionDTOv1.Hard => ResetOption.Hard,
        ResetOptionDTOv1.Reestablish => ResetOption.Reestablish,
        _ => throw new ArgumentOutOfRangeException(nameof(dto), dto, null)
      };
    }

    #endregion

    #region ErrorId

    /// <summary>
    /// V1 has no MediumConnectionKeyError or MediumConnectionTimeout; these and any id without a
    /// transfer value are sent as Undefined.
    /// </summary>
    public static ErrorIdDTOv1 ToDtoV1(this ErrorId dataModel)
    {
      // The ids listed here map by name, and the discard arm returns Undefined instead of
      // throwing, so converting an outbound error id never fails. For example,
      // ErrorId.MediumConnectionTimeout.ToDtoV1() yields Undefined, and FromDto on that gives
      // ErrorId.Undefined, so the specific cause is lost in a V1 round trip.
      return dataModel switch
      {
        ErrorId.Undefined => ErrorIdDTOv1.Undefined,
        ErrorId.MediumError => ErrorIdDTOv1.MediumError,
        ErrorId.HiidOutdated => ErrorIdDTOv1.HiidOutdated,
        ErrorId.InstrumentVerifyFailed => ErrorIdDTOv1.InstrumentVerifyFailed,
        ErrorId.UpdateIdMismatch => ErrorIdDTOv1.UpdateIdMismatch,
        ErrorId.InstrumentCommunicationLost => ErrorIdDTOv1.InstrumentCommunicationLost,
        ErrorId.MediumNotAccessible => ErrorIdDTOv1.MediumNotAccessible,
        ErrorId.MissingReleasePackage => ErrorIdDTOv1.MissingReleasePackage,
        ErrorId.UnexpectedError => ErrorIdDTOv1.UnexpectedError,
        ErrorId.WrongUpdateToken => ErrorIdDTOv1.WrongUpdateToken,
        ErrorId.OpenUpdateSessionRejected => ErrorIdDTOv1.OpenUpdateSessionRejected,
        ErrorId.UpdateFailed => ErrorIdDTOv1.UpdateFailed,
        ErrorId.FittingDataChecksumMismatch => ErrorIdDTOv1.FittingDataChecksumMismatch,
        ErrorId.WriteToCharacteristicError => ErrorIdDTOv1.WriteToCharacteristicError,

        _ => ErrorIdDTOv1.Undefined
      };
    }

    /// <summary>
    /// Version-2 form: the fourteen V1 ids plus MediumConnectionKeyError and
    /// MediumConnectionTimeout, sixteen named arms in all.
    /// </summary>
    public static ErrorIdDTOv2 ToDtoV2(this ErrorId dataModel)
    {
      // As in ToDtoV1, the discard turns any id without an arm into Undefined. A new ErrorId
      // member is therefore sent as Undefined, and does not throw, until an arm is added here.
      return dataModel switch
      {
        ErrorId.Undefined => ErrorIdDTOv2.Undefined,
        ErrorId.MediumError => ErrorIdDTOv2.MediumError,
        ErrorId.HiidOutdated => ErrorIdDTOv2.HiidOutdated,
        ErrorId.InstrumentVerifyFailed => ErrorIdDTOv2.InstrumentVerifyFailed,
        ErrorId.UpdateIdMismatch => ErrorIdDTOv2.UpdateIdMismatch,
        ErrorId.InstrumentCommunicationLost => ErrorIdDTOv2.InstrumentCommunicationLost,
        ErrorId.MediumNotAccessible => ErrorIdDTOv2.MediumNotAccessible,
        ErrorId.MissingReleasePackage => ErrorIdDTOv2.MissingReleasePackage,
        ErrorId.UnexpectedError => ErrorIdDTOv2.UnexpectedError,
        ErrorId.WrongUpdateToken => ErrorIdDTOv2.WrongUpdateToken,
        ErrorId.OpenUpdateSessionRejected => ErrorIdDTOv2.OpenUpdateSessionRejected,
        ErrorId.UpdateFailed => ErrorIdDTOv2.UpdateFailed,
        ErrorId.FittingDataChecksumMismatch => ErrorIdDTOv2.FittingDataChecksumMismatch,
        ErrorId.WriteToCharacteristicError => ErrorIdDTOv2.WriteToCharacteristicError,
        ErrorId.MediumConnectionKeyError => ErrorIdDTOv2.MediumConnectionKeyError,
        ErrorId.MediumConnectionTimeout => ErrorIdDTOv2.MediumConnectionTimeout,

        _ => ErrorIdDTOv2.Undefined
      };
    }

    /// <summary>
    /// The inbound mapping is stricter than the outbound one: an ErrorIdDTOv1 value outside the
    /// fourteen named members throws ArgumentOutOfRangeException instead of becoming Undefined.
    /// </summary>
    public static ErrorId FromDto(this ErrorIdDTOv1 dto)
    {
      return dto switch
      {
        ErrorIdDTOv1.Undefined => ErrorId.Undefined,
        ErrorIdDTOv1.MediumError => ErrorId.MediumError,
        ErrorIdDTOv1.HiidOutdated => ErrorId.HiidOutdated,
        ErrorIdDTOv1.InstrumentVerifyFailed => ErrorId.InstrumentVerifyFailed,
        ErrorIdDTOv1.UpdateIdMismatch => ErrorId.UpdateIdMismatch,
        ErrorIdDTOv1.InstrumentCommunicationLost => ErrorId.InstrumentCommunicationLost,
        ErrorIdDTOv1.MediumNotAccessible => ErrorId.MediumNotAccessible,
        ErrorIdDTOv1.MissingReleasePackage => ErrorId.MissingReleasePackage,
        ErrorIdDTOv1.UnexpectedError => ErrorId.UnexpectedError,
        ErrorIdDTOv1.WrongUpdateToken => ErrorId.WrongUpdateToken,
        ErrorIdDTOv1.OpenUpdateSessionRejected => ErrorId.OpenUpdateSessionRejected,
        ErrorIdDTOv1.UpdateFailed => ErrorId.UpdateFailed,
        ErrorIdDTOv1.FittingDataChecksumMismatch => ErrorId.FittingDataChecksumMismatch,
        ErrorIdDTOv1.WriteToCharacteristicError => ErrorId.WriteToCharacteristicError,
        _ => throw new ArgumentOutOfRangeException(nameof(dto), dto, null)
      };
    }

    /// <summary>
    /// V2 inbound overload, chosen over the V1 one by the dto's static type. It accepts all sixteen
    /// V2 ids, so MediumConnectionKeyError and MediumConnectionTimeout survive a ToDtoV2 then
    /// FromDto round trip; unknown values throw, as in the V1 overload.
    /// </summary>
    public static ErrorId FromDto(this ErrorIdDTOv2 dto)
    {
      return dto switch
      {
        ErrorIdDTOv2.Undefined => ErrorId.Undefined,
        ErrorIdDTOv2.MediumError => ErrorId.MediumError,
        ErrorIdDTOv2.HiidOutdated => ErrorId.HiidOutdated,
        ErrorIdDTOv2.InstrumentVerifyFailed => ErrorId.InstrumentVerifyFailed,
        ErrorIdDTOv2.UpdateIdMismatch => ErrorId.UpdateIdMismatch,
        ErrorIdDTOv2.InstrumentCommunicationLost => ErrorId.InstrumentCommunicationLost,
        ErrorIdDTOv2.MediumNotAccessible => ErrorId.MediumNotAccessible,
        ErrorIdDTOv2.MissingReleasePackage => ErrorId.MissingReleasePackage,
        ErrorIdDTOv2.UnexpectedError => ErrorId.UnexpectedError,
        ErrorIdDTOv2.WrongUpdateToken => ErrorId.WrongUpdateToken,
        ErrorIdDTOv2.OpenUpdateSessionRejected => ErrorId.OpenUpdateSessionRejected,
        ErrorIdDTOv2.UpdateFailed => ErrorId.UpdateFailed,
        ErrorIdDTOv2.FittingDataChecksumMismatch => ErrorId.FittingDataChecksumMismatch,
        ErrorIdDTOv2.WriteToCharacteristicError => ErrorId.WriteToCharacteristicError,
        ErrorIdDTOv2.MediumConnectionKeyError => ErrorId.MediumConnectionKeyError,
        ErrorIdDTOv2.MediumConnectionTimeout => ErrorId.MediumConnectionTimeout,

        _ => throw new ArgumentOutOfRangeException(nameof(dto), dto, null)
      };
    }

    #endregion

    #region PackageCategory

    //Intentionally no V2 version, they are identical 
    public static PackageCategoryDTOv1 ToDto(this PackageCategory dataModel)
    {
      // SpokenNotifications is the only category with an arm, so every other PackageCategory value
      // throws here.
      return dataModel switch
      {
        PackageCategory.SpokenNotifications => PackageCategoryDTOv1.SpokenNotifications,
        _ => throw new ArgumentOutOfRangeException(nameof(dataModel), dataModel, null)
      };
    }

    /// <summary>
    /// Inverse: only SpokenNotifications converts, and any other dto value throws.
    /// </summary>
    public static PackageCategory FromDto(this PackageCategoryDTOv1 dto)
    {
      return dto switch
      {
        PackageCategoryDTOv1.SpokenNotifications => PackageCategory.SpokenNotifications,
        _ => throw new ArgumentOutOfRangeException(nameof(dto), dto, null)
      };
    }

    #endregion

    #region DeviceDataUpdateStatus

    /// <summary>
    /// The five statuses map by name, from None and Initial through updating, failed and updated;
    /// an unlisted status throws.
    /// </summary>
    public static DeviceDataUpdateStatusDTOv1 ToDto(this DeviceDataUpdateStatus dataModel)
    {
      return dataModel switch
      {
        DeviceDataUpdateStatus.None => DeviceDataUpdateStatusDTOv1.None,
        DeviceDataUpdateStatus.Initial => DeviceDataUpdateStatusDTOv1.Initial,
        DeviceDataUpdateStatus.UpdatingDeviceDataUpdatePackage => DeviceDataUpdateStatusDTOv1.UpdatingDeviceDataUpdatePackage,
        DeviceDataUpdateStatus.UpdatingDeviceDataUpdatePackageFailed => DeviceDataUpdateStatusDTOv1.UpdatingDeviceDataUpdatePackageFailed,
        DeviceDataUpdateStatus.UpdatedDeviceDataUpdatePackage => DeviceDataUpdateStatusDTOv1.UpdatedDeviceDataUpdatePackage,
        _ => throw new ArgumentOutOfRangeException(nameof(dataModel), dataModel, null)
      };
    }

    /// <summary>
    /// Inverse over the same five statuses, so the failed state arrives as its own member and is
    /// not merged with the updating one.
    /// </summary>
    public static DeviceDataUpdateStatus FromDto(this DeviceDataUpdateStatusDTOv1 dto)
    {
      return dto switch
      {
        DeviceDataUpdateStatusDTOv1.None => DeviceDataUpdateStatus.None,
        DeviceDataUpdateStatusDTOv1.Initial => DeviceDataUpdateStatus.Initial,
        DeviceDataUpdateStatusDTOv1.UpdatingDeviceDataUpdatePackage => DeviceDataUpdateStatus.UpdatingDeviceDataUpdatePackage,
        DeviceDataUpdateStatusDTOv1.UpdatingDeviceDataUpdatePackageFailed => DeviceDataUpdateStatus.UpdatingDeviceDataUpdatePackageFailed,
        DeviceDataUpdateStatusDTOv1.UpdatedDeviceDataUpdatePackage => DeviceDataUpdateStatus.UpdatedDeviceDataUpdatePackage,
        _ => throw new ArgumentOutOfRangeException(nameof(dto), dto, null)
      };
    }

    #endregion

    #region Post Execution Session input used when issuing ChipCommands

    /// <summary>
    /// Inbound conversion of the post-execution session behaviour. RestoreHiInteractiveSession,
    /// CloseHiSession and KeepHiSession map by name, and an unknown value throws instead of
    /// defaulting to any of the three.
    /// </summary>
    public static PostExecutionHiSessionBehaviour FromDto(this PostExecutionHiSessionBehaviourDTOv1 dto)
    {
      return dto switch
      {
        PostExecutionHiSessionBehaviourDTOv1.RestoreHiInteractiveSession => PostExecutionHiSessionBehaviour.RestoreHiInteractiveSession,
        PostExecutionHiSessionBehaviourDTOv1.CloseHiSession => PostExecutionHiSessionBehaviour.CloseHiSession,
        PostExecutionHiSessionBehaviourDTOv1.KeepHiSession => PostExecutionHiSessionBehaviour.KeepHiSession,
        _=> throw new ArgumentOutOfRangeException(nameof(dto), dto, null)
      };
    }

    /// <summary>
    /// Outbound counterpart of the method above, over the same three members; for each of them,
    /// FromDto applied to the result returns the starting value, and any other value throws.
    /// </summary>
    public static PostExecutionHiSessionBehaviourDTOv1 ToDto(this PostExecutionHiSessionBehaviour dataModel)
    {
      return dataModel switch
      {
        PostExecutionHiSessionBehaviour.RestoreHiInteractiveSession => PostExecutionHiSessionBehaviourDTOv1.RestoreHiInteractiveSession,
        PostExecutionHiSessionBehaviour.CloseHiSession => PostExecutionHiSessionBehaviourDTOv1.CloseHiSession,
        PostExecutionHiSessionBehaviour.KeepHiSession => PostExecutionHiSessionBehaviourDTOv1.KeepHiSession,
        _ => throw new ArgumentOutOfRangeException(nameof(dataModel), dataModel, null)
      };
    }

    #endregion
  }
}
