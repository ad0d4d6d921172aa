/*
 * Converts chip command data models to and from the remote-assistance DTOs, in both directions and
 * across several wire versions. Each public converter turns a null input into a null output.
 * Otherwise it builds a new target object, copies scalar fields, and copies dictionaries and
 * arrays into fresh containers. Nested enums and identifiers go through matching ToDto/FromDto
 * overloads, and GUID tokens are rebuilt with Guid.Parse. HIID values are split into scalar and
 * two-dimensional-array dictionaries on the way out and merged back on the way in. HI command
 * packages whose commands target "subscription_service" collapse into a single event DTO, and an
 * event DTO expands back into a one-command package.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Syrora.MpHal.ChipService.ChipCommands;
using Syrora.MpHal.ChipService.ChipCommands.DeviceDataUpdate;
using Syrora.MpHal.ChipService.RemoteAssistance.DTO.ChipCommands;
using Syrora.MpHal.MetaxRuntimeModel.Util;

using ActionChipCommandDTOv1 = Syrora.MpHal.ChipService.RemoteAssistance.DTO.ChipCommands.ActionChipCommandDTOv1;
using ApplyDeviceUpdatePackageChipCommandDTOv1 = Syrora.MpHal.ChipService.RemoteAssistance.DTO.ChipCommands.ApplyDeviceUpdatePackageChipCommandDTOv1;
using BootIntoApplicationChipCommandDTOv1 = Syrora.MpHal.ChipService.RemoteAssistance.DTO.ChipCommands.BootIntoApplicationChipCommandDTOv1;
using ChangeModeChipCommandDTOv1 = Syrora.MpHal.ChipService.RemoteAssistance.DTO.ChipCommands.ChangeModeChipCommandDTOv1;
using ChipParameterChipCommandDTOv1 = Syrora.MpHal.ChipService.RemoteAssistance.DTO.ChipCommands.ChipParameterChipCommandDTOv1;
using ChipParameterDTOv1 = Syrora.MpHal.ChipService.RemoteAssistance.DTO.ChipParameterDTOv1;
using ConfirmDeviceUpdateChipCommandDTOv1 = Syrora.MpHal.ChipService.RemoteAssistance.DTO.ChipCommands.ConfirmDeviceUpdateChipCommandDTOv1;
using DetectInfoChipCommandDTOv1 = Syrora.MpHal.ChipService.RemoteAssistance.DTO.ChipCommands.DetectInfoChipCommandDTOv1;
using DeviceUpdatePackageDTOv1 = Syrora.MpHal.ChipService.RemoteAssistance.DTO.DeviceUpdatePackageDTOv1;
using GetFittingSystemDataChipCommandDTOv1 = Syrora.MpHal.ChipService.RemoteAssistance.DTO.ChipCommands.GetFittingSystemDataChipCommandDTOv1;
using GetEusScopesChipCommandDTOv1 = Syrora.MpHal.ChipService.RemoteAssistance.DTO.ChipCommands.GetEusScopesChipCommandDTOv1;
using GetFittingSystemDataChipCommandDTOv2 = Syrora.MpHal.ChipService.RemoteAssistance.DTO.ChipCommands.GetFittingSystemDataChipCommandDTOv2;
using GetProgramChipCommandDTOv1 = Syrora.MpHal.ChipService.RemoteAssistance.DTO.ChipCommands.GetProgramChipCommandDTOv1;
using GetRssiChipCommandDTOv1 = Syrora.MpHal.ChipService.RemoteAssistance.DTO.ChipCommands.GetRssiChipCommandDTOv1;
using HIChipCommandDTOv1 = Syrora.MpHal.ChipService.RemoteAssistance.DTO.ChipCommands.HIChipCommandDTOv1;
using HIChipCommandDTOv2 = Syrora.MpHal.ChipService.RemoteAssistance.DTO.ChipCommands.HIChipCommandDTOv2;
using HiidData = Syrora.MpHal.HearingInstrumentContracts.HiidData;
using HIConfigurationChipCommandDTOv1 = Syrora.MpHal.ChipService.RemoteAssistance.DTO.ChipCommands.HIConfigurationChipCommandDTOv1;
using HIConfigurationChipCommandDTOv2 = Syrora.MpHal.ChipService.RemoteAssistance.DTO.ChipCommands.HIConfigurationChipCommandDTOv2;
using HIConfigurationChipCommandDTOv3 = Syrora.MpHal.ChipService.RemoteAssistance.DTO.ChipCommands.HIConfigurationChipCommandDTOv3;
using IdentifyChipCommandDTOv1 = Syrora.MpHal.ChipService.RemoteAssistance.DTO.ChipCommands.IdentifyChipCommandDTOv1;
using InitializeDeviceUpdateSessionChipCommandDTOv1 = Syrora.MpHal.ChipService.RemoteAssistance.DTO.ChipCommands.InitializeDeviceUpdateSessionChipCommandDTOv1;
using KeepAliveDeviceUpdateChipCommandDTOv1 = Syrora.MpHal.ChipService.RemoteAssistance.DTO.ChipCommands.KeepAliveDeviceUpdateChipCommandDTOv1;
using ReadHiidChipCommandDTOv1 = Syrora.MpHal.ChipService.RemoteAssistance.DTO.ChipCommands.ReadHiidChipCommandDTOv1;
using ReadHiidChipCommandDTOv2 = Syrora.MpHal.ChipService.RemoteAssistance.DTO.ChipCommands.ReadHiidChipCommandDTOv2;
using WriteHiidChipCommandDTOv1 = Syrora.MpHal.ChipService.RemoteAssistance.DTO.ChipCommands.WriteHiidChipCommandDTOv1;
using ServiceDiscoveryChipCommandDTOv1 = Syrora.MpHal.ChipService.RemoteAssistance.DTO.ChipCommands.ServiceDiscoveryChipCommandDTOv1;
using ServiceDTOv1 = Syrora.MpHal.ChipService.RemoteAssistance.DTO.ServiceDTOv1;
using HICommandPackageChipCommandDTOv1 = Syrora.MpHal.ChipService.RemoteAssistance.DTO.ChipCommands.HICommandPackageChipCommandDTOv1;
using HICommandPackageChipCommandDTOv2 = Syrora.MpHal.ChipService.RemoteAssistance.DTO.ChipCommands.HICommandPackageChipCommandDTOv2;
using HICommandPackageChipCommandDTOv3 = Syrora.MpHal.ChipService.RemoteAssistance.DTO.ChipCommands.HICommandPackageChipCommandDTOv3;

using EventChipCommandDTOv1 = Syrora.MpHal.ChipService.RemoteAssistance.DTO.ChipCommands.EventChipCommandDTOv1;
using EventDTOv1 = Syrora.MpHal.ChipService.RemoteAssistance.DTO.EventDTOv1;

using ApplyDeviceDataUpdatePackageChipCommandDTOv1 = Syrora.MpHal.ChipService.RemoteAssistance.DTO.ChipCommands.ApplyDeviceDataUpdatePackageChipCommandDTOv1;
using GetCurrentDeviceDataUpdatePackageChipCommandDTOv1 = Syrora.MpHal.ChipService.RemoteAssistance.DTO.ChipCommands.GetCurrentDeviceDataUpdatePackageChipCommandDTOv1;
using GetDeviceDataUpdateStatusChipCommandDTOv1 = Syrora.MpHal.ChipService.RemoteAssistance.DTO.ChipCommands.GetDeviceDataUpdateStatusChipCommandDTOv1;
using GetKeyIdChipCommandDTOv1 = Syrora.MpHal.ChipService.RemoteAssistance.DTO.ChipCommands.GetKeyIdChipCommandDTOv1;

using InitializeDeviceUpdateSessionChipCommand = Syrora.MpHal.ChipService.ChipCommands.DeviceUpdate.InitializeDeviceUpdateSessionChipCommand;
using BootIntoApplicationChipCommand = Syrora.MpHal.ChipService.ChipCommands.DeviceUpdate.BootIntoApplicationChipCommand;
using ApplyDeviceUpdatePackageChipCommand = Syrora.MpHal.ChipService.ChipCommands.DeviceUpdate.ApplyDeviceUpdatePackageChipCommand;
using ConfirmDeviceUpdateChipCommand = Syrora.MpHal.ChipService.ChipCommands.DeviceUpdate.ConfirmDeviceUpdateChipCommand;
using KeepAliveDeviceUpdateChipCommand = Syrora.MpHal.ChipService.ChipCommands.DeviceUpdate.KeepAliveDeviceUpdateChipCommand;

namespace Syrora.MpHal.ChipService.RemoteAssistance.DTO.Converters;

/// <summary>
/// A static holder of extension methods, so call sites write command.ToDto() or dto.FromDto(), and
/// the compiler picks the overload from the argument's static type. When one model type maps to
/// several DTO versions, the methods are named ToDtoV1, ToDtoV2 and ToDtoV3, because overloads
/// can't differ only by return type. The reverse direction needs no suffix, since each DTO version
/// is its own parameter type.
/// </summary>
static class ChipCommandConverter
{
    /// <summary>
    /// Input and Output are copied into new dictionaries with ToDictionary, so adding or removing
    /// keys on the DTO leaves the model's maps untouched. The values are the same object
    /// references, so the copy is shallow. A null map stays null, and ActionName is copied by
    /// reference.
    /// </summary>
    public static ActionChipCommandDTOv1 ToDto(this ActionChipCommand dataModel)
    {
        // The null guard lets a missing command convert to null instead of throwing. Every public
        // converter in this class starts with the same guard.
        if (dataModel is null)
        {
            return null;
        }

        return new ActionChipCommandDTOv1
        {
            Input = dataModel.Input?.ToDictionary(k => k.Key, v => v.Value),
            Output = dataModel.Output?.ToDictionary(k => k.Key, v => v.Value),
            ActionName = dataModel.ActionName
        };
    }

    /// <summary>
    /// Mirror of the model-to-DTO direction: both maps are shallow-copied into new dictionaries,
    /// and null maps stay null.
    /// </summary>
    public static ActionChipCommand FromDto(this ActionChipCommandDTOv1 dto)
    {
        if (dto is null)
        {
            return null;
        }

        return new ActionChipCommand
        {
            Input = dto.Input?.ToDictionary(k => k.Key, v => v.Value),
            Output = dto.Output?.ToDictionary(k => k.Key, v => v.Value),
            ActionName = dto.ActionName
        };
    }

    /// <summary>
    /// The token is round-tripped through its string form with Guid.Parse, so whatever its type,
    /// UpdateToken.ToString() must yield text in a GUID format. Other text makes Guid.Parse throw
    /// FormatException. The package goes through the private DeviceUpdatePackage converter below,
    /// and the null-conditional operator keeps a missing package as null.
    /// </summary>
    public static ApplyDeviceUpdatePackageChipCommandDTOv1 ToDto(this ApplyDeviceUpdatePackageChipCommand dataModel)
    {
        if (dataModel is null)
        {
            return null;
        }

        return new ApplyDeviceUpdatePackageChipCommandDTOv1
        {
            UpdateToken = Guid.Parse(dataModel.UpdateToken.ToString()),
            DeviceUpdatePackage = dataModel.DeviceUpdatePackage?.ToDto(),
        };
    }

    /// <summary>
    /// Reverse of the conversion above: the DTO's token string is parsed into a Guid again, and a
    /// null package stays null.
    /// </summary>
    public static ApplyDeviceUpdatePackageChipCommand FromDto(this ApplyDeviceUpdatePackageChipCommandDTOv1 dto)
    {
        if (dto is null)
        {
            return null;
        }

        return new ApplyDeviceUpdatePackageChipCommand
        {
            UpdateToken = Guid.Parse(dto.UpdateToken.ToString()),
            DeviceUpdatePackage = dto.DeviceUpdatePackage?.FromDto(),
        };
    }

    /// <summary>
    /// Private helper shared by the two ApplyDeviceUpdatePackage and the
    /// ApplyDeviceDataUpdatePackage converters. Data, Info and Manifest are each copied with
    /// ToArray into new arrays, so changing an element of the DTO's array doesn't change the
    /// model's sequence. A null part stays null, and the other parts are still copied.
    /// </summary>
    static DeviceUpdatePackageDTOv1 ToDto(this DeviceUpdatePackage dataModel)
    {
        if (dataModel is null)
        {
            return null;
        }
        var dto = new DeviceUpdatePackageDTOv1
        {
            Data = dataModel.Data?.ToArray(),
            Info = dataModel.Info?.ToArray(),
            Manifest = dataModel.Manifest?.ToArray()
        };
        return dto;
    }

    /// <summary>
    /// Reverse of the package conversion: each non-null part becomes a new array, and null parts
    /// stay null.
    /// </summary>
    static DeviceUpdatePackage FromDto(this DeviceUpdatePackageDTOv1 dto)
    {
        if (dto is null)
        {
            return null;
        }
        var dataModel = new DeviceUpdatePackage()
        {
            Data = dto.Data?.ToArray(),
            Info = dto.Info?.ToArray(),
            Manifest = dto.Manifest?.ToArray()
        };
        return dataModel;
    }

    /// <summary>
    /// The model's BootApplicationId lands in the DTO's Application field through the ToDto
    /// overload for its type. SerialNumber is copied as is, and the token goes through the same
    /// Guid.Parse round trip as the other update commands.
    /// </summary>
    public static BootIntoApplicationChipCommandDTOv1 ToDto(this BootIntoApplicationChipCommand dataModel)
    {
        if (dataModel is null)
        {
            return null;
        }

        return new BootIntoApplicationChipCommandDTOv1
        {
            Application = dataModel.BootApplicationId.ToDto(),
            SerialNumber = dataModel.SerialNumber,
            UpdateToken = Guid.Parse(dataModel.UpdateToken.ToString())
        };
    }

    /// <summary>
    /// Reverse mapping: the DTO's Application becomes BootApplicationId again, and the token string
    /// must parse as a GUID.
    /// </summary>
    public static BootIntoApplicationChipCommand FromDto(this BootIntoApplicationChipCommandDTOv1 dto)
    {
        if (dto is null)
        {
            return null;
        }

        return new BootIntoApplicationChipCommand
        {
            BootApplicationId = dto.Application.FromDto(),
            SerialNumber = dto.SerialNumber,
            UpdateToken = Guid.Parse(dto.UpdateToken.ToString())
        };
    }

    /// <summary>
    /// Mode is assigned directly on both sides, so the model and the DTO use the same type for it
    /// and no enum conversion happens.
    /// </summary>
    public static ChangeModeChipCommandDTOv1 ToDto(this ChangeModeChipCommand dataModel)
    {
        if (dataModel is null)
        {
            return null;
        }

        return new ChangeModeChipCommandDTOv1
        {
            Mode = dataModel.Mode
        };
    }

    /// <summary>
    /// Direct copy of Mode back into a new model command.
    /// </summary>
    public static ChangeModeChipCommand FromDto(this ChangeModeChipCommandDTOv1 dto)
    {
        if (dto is null)
        {
            return null;
        }

        return new ChangeModeChipCommand
        {
            Mode = dto.Mode
        };
    }

    /// <summary>
    /// The four enum-like settings each go through their own ToDto overload. ChipParameters is
    /// projected element by element with the private ChipParameter converter into an array. A null
    /// element becomes null through that converter's guard, and a null list stays null.
    /// </summary>
    public static ChipParameterChipCommandDTOv1 ToDto(this ChipParameterChipCommand dataModel)
    {
        if (dataModel is null)
        {
            return null;
        }

        return new ChipParameterChipCommandDTOv1
        {
            Action = dataModel.Action.ToDto(),
            Destination = dataModel.Destination.ToDto(),
            Persistence = dataModel.Persistence.ToDto(),
            Slot = dataModel.Slot.ToDto(),
            ChipParameters = dataModel.ChipParameters?.Select(s => s.ToDto()).ToArray()
        };
    }

    /// <summary>
    /// Reverse mapping: the settings go through FromDto overloads, and the parameters are
    /// materialised into a List, where the DTO direction used an array.
    /// </summary>
    public static ChipParameterChipCommand FromDto(this ChipParameterChipCommandDTOv1 dto)
    {
        if (dto is null)
        {
            return null;
        }

        return new ChipParameterChipCommand
        {
            Action = dto.Action.FromDto(),
            Destination = dto.Destination.FromDto(),
            Persistence = dto.Persistence.FromDto(),
            Slot = dto.Slot.FromDto(),
            ChipParameters = dto.ChipParameters?.Select(s => s.FromDto()).ToList()
        };
    }

    /// <summary>
    /// Only Format needs a conversion. Path, Scope, Value, ParameterType and ScopeRecord are
    /// assigned by reference, so a mutable Value object is shared between the model and the DTO.
    /// </summary>
    static ChipParameterDTOv1 ToDto(this ChipParameter dataModel)
    {
        if (dataModel is null)
        {
            return null;
        }
        return new ChipParameterDTOv1
        {
            Format = dataModel.Format.ToDto(),
            Path = dataModel.Path,
            Scope = dataModel.Scope,
            Value = dataModel.Value,
            ParameterType = dataModel.ParameterType,
            ScopeRecord = dataModel.ScopeRecord
        };
    }

    /// <summary>
    /// dto.Format is nullable, and GetValueOrDefault turns a missing format into the default value
    /// of its underlying type before FromDto runs. A DTO with Format null therefore yields the same
    /// model Format as a DTO carrying that default value explicitly.
    /// </summary>
    static ChipParameter FromDto(this ChipParameterDTOv1 dto)
    {
        if (dto is null)
        {
            return null;
        }
        return new ChipParameter
        {
            Format = dto.Format.GetValueOrDefault().FromDto(),
            Path = dto.Path,
            Scope = dto.Scope,
            Value = dto.Value,
            ParameterType = dto.ParameterType,
            ScopeRecord = dto.ScopeRecord
        };
    }

    /// <summary>
    /// The application id is converted with its own ToDto overload. The token must render as a
    /// parseable GUID, or Guid.Parse throws FormatException.
    /// </summary>
    public static ConfirmDeviceUpdateChipCommandDTOv1 ToDto(this ConfirmDeviceUpdateChipCommand dataModel)
    {
        if (dataModel is null)
        {
            return null;
        }

        return new ConfirmDeviceUpdateChipCommandDTOv1
        {
            SerialNumber = dataModel.SerialNumber,
            UpdateToken = Guid.Parse(dataModel.UpdateToken.ToString()),
            UpdateApplicationId = dataModel.UpdateApplicationId.ToDto()
        };
    }

    /// <summary>
    /// Reverse mapping; the token string from the DTO goes through Guid.Parse again.
    /// </summary>
    public static ConfirmDeviceUpdateChipCommand FromDto(this ConfirmDeviceUpdateChipCommandDTOv1 dto)
    {
        if (dto is null)
        {
            return null;
        }

        return new ConfirmDeviceUpdateChipCommand
        {
            SerialNumber = dto.SerialNumber,
            UpdateToken = Guid.Parse(dto.UpdateToken.ToString()),
            UpdateApplicationId = dto.UpdateApplicationId.FromDto()
        };
    }

    /// <summary>
    /// Same shape as the confirm command, except that the id carried here is RunningApplicationId.
    /// </summary>
    public static KeepAliveDeviceUpdateChipCommandDTOv1 ToDto(this KeepAliveDeviceUpdateChipCommand dataModel)
    {
        if (dataModel is null)
        {
            return null;
        }

        return new KeepAliveDeviceUpdateChipCommandDTOv1
        {
            SerialNumber = dataModel.SerialNumber,
            UpdateToken = Guid.Parse(dataModel.UpdateToken.ToString()),
            RunningApplicationId = dataModel.RunningApplicationId.ToDto()
        };
    }

    /// <summary>
    /// Reverse mapping for the keep-alive command, with the same GUID parsing rule for the token.
    /// </summary>
    public static KeepAliveDeviceUpdateChipCommand FromDto(this KeepAliveDeviceUpdateChipCommandDTOv1 dto)
    {
        if (dto is null)
        {
            return null;
        }

        return new KeepAliveDeviceUpdateChipCommand
        {
            SerialNumber = dto.SerialNumber,
            UpdateToken = Guid.Parse(dto.UpdateToken.ToString()),
            RunningApplicationId = dto.RunningApplicationId.FromDto()
        };
    }

    /// <summary>
    /// The command carries no fields, so conversion only preserves whether it is present: non-null
    /// in gives a new empty DTO, and null gives null.
    /// </summary>
    public static ControlledStateTimeoutChipCommandDTOv1 ToDto(
        this ControlledStateTimeoutChipCommand dataModel)
    {
        if (dataModel is null)
        {
            return null;
        }

        return new ControlledStateTimeoutChipCommandDTOv1();
    }

    /// <summary>
    /// Reverse of the field-less conversion above.
    /// </summary>
    public static ControlledStateTimeoutChipCommand FromDto(
        this ControlledStateTimeoutChipCommandDTOv1 dto)
    {
        if (dto is null)
        {
            return null;
        }

        return new ControlledStateTimeoutChipCommand();
    }

    /// <summary>
    /// Hiid is split by ToHiidDto into a dictionary of ordinary values and a dictionary of jagged
    /// arrays made from any double[,] values. Either half is null when it would be empty.
    /// HiidInterfaceVersion travels as a string such as "1.2". AdditionalDetectInfo is
    /// shallow-copied, and the remaining fields are assigned directly.
    /// </summary>
    public static DetectInfoChipCommandDTOv1 ToDto(this DetectInfoChipCommand dataModel)
    {
        if (dataModel is null)
        {
            return null;
        }

        var (hiid, multiDimensionalArrayHiid) = dataModel.ToHiidDto();

        return new DetectInfoChipCommandDTOv1
        {
            Hiid = hiid,
            MultiDimensionalArrayHiid = multiDimensionalArrayHiid,
            DetectInfo = dataModel.DetectInfo,
            AdditionalDetectInfo = dataModel.AdditionalDetectInfo?.ToDictionary(x => x.Key, x => x.Value),
            HiidInterfaceVersion = dataModel.HiidInterfaceVersion?.ToString(),
            IsWfuInstrument = dataModel.IsWfuInstrument,
            EsPlatformTargetUid = dataModel.EsPlatformTargetUid
        };
    }

    /// <summary>
    /// FromHiidDto merges the two HIID dictionaries back into one map. A null version string stays
    /// null, and any other string must satisfy Version.Parse, which throws on text such as "abc" or
    /// "1". AdditionalDetectInfo is assigned without copying, so the model shares the DTO's
    /// dictionary instance.
    /// </summary>
    public static DetectInfoChipCommand FromDto(this DetectInfoChipCommandDTOv1 dto)
    {
        if (dto is null)
        {
            return null;
        }

        return new DetectInfoChipCommand
        {
            Hiid = dto.FromHiidDto(),
            DetectInfo = dto.DetectInfo,
            AdditionalDetectInfo = dto.AdditionalDetectInfo,
            HiidInterfaceVersion = dto.HiidInterfaceVersion is null ? null : Version.Parse(dto.HiidInterfaceVersion),
            IsWfuInstrument = dto.IsWfuInstrument,
            EsPlatformTargetUid = dto.EsPlatformTargetUid,
        };
    }

    /// <summary>
    /// Splits the HIID map in one pass. For example, {"gain": 3, "matrix": a double[2,3]} becomes
    /// ({"gain": 3}, {"matrix": matrix.ToJaggedArray()}). An empty half comes back as null: an
    /// all-scalar map yields (map, null), and an empty map yields (null, null). dataModel must be
    /// non-null, since its Hiid property is read directly; ToDto checks this before calling.
    /// </summary>
    static (Dictionary<string, object> Hiid, Dictionary<string, object> MultiDimensionalArrayHiid)
        ToHiidDto(this DetectInfoChipCommand dataModel)
    {
        if (dataModel.Hiid is null)
        {
            return (null, null);
        }

        var dto = new Dictionary<string, object>();
        var multiDimensionalArrayHiid = new Dictionary<string, object>();

        foreach (var kv in dataModel.Hiid)
        {
            // The null test comes first because GetType on a null value would throw. Null values
            // and every non-double[,] value, including jagged arrays and arrays of other ranks,
            // stay in the plain dictionary untouched.
            if (kv.Value is null || kv.Value.GetType() != typeof(double[,]))
            {
                dto.Add(kv.Key, kv.Value);
            }
            else
            {
                var array = (double[,])kv.Value;
                // Only values whose runtime type is exactly double[,] reach this branch, so the
                // cast can't fail.
                multiDimensionalArrayHiid.Add(kv.Key, array.ToJaggedArray());
            }
        }

        // Empty dictionaries are replaced by null so the DTO carries no empty maps. FromHiidDto
        // treats a null half as absent.
        return (dto.Any() ? dto : null, multiDimensionalArrayHiid.Any() ? multiDimensionalArrayHiid : null);
    }

    /// <summary>
    /// Starts from a shallow copy of the plain dictionary, which may be null. If there is no array
    /// dictionary, that copy is the result, so a DTO with both halves null gives a null Hiid.
    /// Otherwise each array entry is added to the copy, and double[][] values are turned back into
    /// rectangular arrays.
    /// </summary>
    static IReadOnlyDictionary<string, object> FromHiidDto(this DetectInfoChipCommandDTOv1 dto)
    {
        var dataModel = dto.Hiid?.ToDictionary(x => x.Key, x => x.Value);

        if (dto.MultiDimensionalArrayHiid is null)
        {
            return dataModel;
        }

        // Needed when the model's HIID held only double[,] values: ToHiidDto then sent (null,
        // arrays), so there is no plain dictionary to add into and one is created here.
        dataModel ??= new Dictionary<string, object>();
        foreach (var kv in dto.MultiDimensionalArrayHiid)
        {
            if (kv.Value is null || kv.Value.GetType() != typeof(double[][]))
            {
                // Entries that aren't exactly double[][] are added unchanged. Dictionary.Add
                // throws ArgumentException if a key from the array dictionary is already present
                // from the plain one.
                dataModel.Add(kv.Key, kv.Value);
            }
            else
            {
                var array = (double[][])kv.Value;
                dataModel.Add(kv.Key, array.ToMultidimensionalDoubleArray());
            }
        }

        return dataModel;
    }

    /// <summary>
    /// The v1 wire shape carries only Checksum and a shallow copy of Input. EndUserSettings and
    /// RequestedEndUserSettingScopes are not sent, so a v1 round trip loses them.
    /// </summary>
    public static GetFittingSystemDataChipCommandDTOv1 ToDtoV1(this GetFittingSystemDataChipCommand dataModel)
    {
        if (dataModel is null)
        {
            return null;
        }

        return new GetFittingSystemDataChipCommandDTOv1
        {
            Checksum = dataModel.Checksum,
            Input = dataModel.Input?.ToDictionary(k => k.Key, v => v.Value)
        };
    }

    /// <summary>
    /// Builds a model from a v1 DTO, leaving EndUserSettings and RequestedEndUserSettingScopes at
    /// the model's defaults.
    /// </summary>
    public static GetFittingSystemDataChipCommand FromDto(this GetFittingSystemDataChipCommandDTOv1 dto)
    {
        if (dto is null)
        {
            return null;
        }

        return new GetFittingSystemDataChipCommand
        {
            Checksum = dto.Checksum,
            Input = dto.Input?.ToDictionary(k => k.Key, v => v.Value)
        };
    }
    /// <summary>
    /// The v2 shape adds a shallow copy of EndUserSettings and a new array of the requested scopes.
    /// A null source for either stays null.
    /// </summary>
    public static GetFittingSystemDataChipCommandDTOv2 ToDtoV2(this GetFittingSystemDataChipCommand dataModel)
    {
        if (dataModel is null)
        {
            return null;
        }

        return new GetFittingSystemDataChipCommandDTOv2
        {
            Checksum = dataModel.Checksum,
            Input = dataModel.Input?.ToDictionary(k => k.Key, v => v.Value),
            EndUserSettings = dataModel.EndUserSettings?.ToDictionary(k => k.Key, v => v.Value),
            RequestedEndUserSettingScopes = dataModel.RequestedEndUserSettingScopes?.ToArray()
        };
    }

    /// <summary>
    /// Reverse of v2: both maps become new dictionaries and the scopes become a new array.
    /// </summary>
    public static GetFittingSystemDataChipCommand FromDto(this GetFittingSystemDataChipCommandDTOv2 dto)
    {
        if (dto is null)
        {
            return null;
        }

        return new GetFittingSystemDataChipCommand
        {
            Checksum = dto.Checksum,
            Input = dto.Input?.ToDictionary(k => k.Key, v => v.Value),
            EndUserSettings = dto.EndUserSettings?.ToDictionary(k => k.Key, v => v.Value),
            RequestedEndUserSettingScopes = dto.RequestedEndUserSettingScopes?.ToArray()
        };
    }

    /// <summary>
    /// Scopes is assigned by reference, not copied, so the model and the DTO share one collection.
    /// </summary>
    public static GetEusScopesChipCommandDTOv1 ToDto(this GetEusScopesChipCommand dataModel)
    {
        if (dataModel is null)
        {
            return null;
        }

        return new GetEusScopesChipCommandDTOv1
        {
            Scopes = dataModel.Scopes
        };
    }

    /// <summary>
    /// Reverse assignment; the DTO's Scopes instance is shared with the new model.
    /// </summary>
    public static GetEusScopesChipCommand FromDto(this GetEusScopesChipCommandDTOv1 dto)
    {
        if (dto is null)
        {
            return null;
        }

        return new GetEusScopesChipCommand
        {
            Scopes = dto.Scopes
        };
    }

    /// <summary>
    /// EusNames is passed through by reference in this direction too.
    /// </summary>
    public static ClearEusChipCommandDTOv1 ToDto(this ClearEusChipCommand dataModel)
    {
        if (dataModel is null)
        {
            return null;
        }

        return new ClearEusChipCommandDTOv1
        {
            EusNames = dataModel.EusNames
        };
    }

    /// <summary>
    /// Reverse pass-through of EusNames without copying.
    /// </summary>
    public static ClearEusChipCommand FromDto(this ClearEusChipCommandDTOv1 dto)
    {
        if (dto is null)
        {
            return null;
        }

        return new ClearEusChipCommand
        {
            EusNames = dto.EusNames
        };
    }

    /// <summary>
    /// Program is copied directly; no conversion or range check is applied.
    /// </summary>
    public static GetProgramChipCommandDTOv1 ToDto(this GetProgramChipCommand dataModel)
    {
        if (dataModel is null)
        {
            return null;
        }

        return new GetProgramChipCommandDTOv1
        {
            Program = dataModel.Program
        };
    }

    /// <summary>
    /// Direct reverse copy of Program.
    /// </summary>
    public static GetProgramChipCommand FromDto(this GetProgramChipCommandDTOv1 dto)
    {
        if (dto is null)
        {
            return null;
        }

        return new GetProgramChipCommand
        {
            Program = dto.Program
        };
    }

    /// <summary>
    /// Port, Rssi and SessionId are copied verbatim, so the reading taken from the model reaches
    /// the DTO unchanged.
    /// </summary>
    public static GetRssiChipCommandDTOv1 ToDto(this GetRssiChipCommand dataModel)
    {
        if (dataModel is null)
        {
            return null;
        }

        return new GetRssiChipCommandDTOv1
        {
            Port = dataModel.Port,
            Rssi = dataModel.Rssi,
            SessionId = dataModel.SessionId
        };
    }

    /// <summary>
    /// Verbatim reverse copy of the three RSSI fields.
    /// </summary>
    public static GetRssiChipCommand FromDto(this GetRssiChipCommandDTOv1 dto)
    {
        if (dto is null)
        {
            return null;
        }

        return new GetRssiChipCommand
        {
            Port = dto.Port,
            Rssi = dto.Rssi,
            SessionId = dto.SessionId
        };
    }

    /// <summary>
    /// The v1 wire shape has no BundlingIdentifier, IsControlCommand or IsInteractiveCommand, so
    /// those are not sent. Input and Output are shallow-copied into new dictionaries.
    /// </summary>
    public static HIChipCommandDTOv1 ToDtoV1(this HIChipCommand dataModel)
    {
        if (dataModel is null)
        {
            return null;
        }

        return new HIChipCommandDTOv1
        {
            Input = dataModel.Input?.ToDictionary(k => k.Key, v => v.Value),
            Output = dataModel.Output?.ToDictionary(k => k.Key, v => v.Value),
            CommandName = dataModel.CommandName
        };
    }

    /// <summary>
    /// v1 DTOs carry no flags, so the command is built with both constructor flags false. Those
    /// flags are the ones the v2 converter fills from IsControlCommand and IsInteractiveCommand, so
    /// v1 commands always arrive as neither.
    /// </summary>
    public static HIChipCommand FromDto(this HIChipCommandDTOv1 dto)
    {
        if (dto is null)
        {
            return null;
        }

        return new HIChipCommand(false, false)
        {
            Input = dto.Input?.ToDictionary(k => k.Key, v => v.Value),
            Output = dto.Output?.ToDictionary(k => k.Key, v => v.Value),
            CommandName = dto.CommandName
        };
    }

    /// <summary>
    /// The v2 shape keeps the full command: both maps shallow-copied, plus BundlingIdentifier and
    /// the two flags.
    /// </summary>
    public static HIChipCommandDTOv2 ToDtoV2(this HIChipCommand dataModel)
    {
        if (dataModel is null)
        {
            return null;
        }

        return new HIChipCommandDTOv2
        {
            Input = dataModel.Input?.ToDictionary(k => k.Key, v => v.Value),
            Output = dataModel.Output?.ToDictionary(k => k.Key, v => v.Value),
            CommandName = dataModel.CommandName,
            BundlingIdentifier = dataModel.BundlingIdentifier,
            IsControlCommand = dataModel.IsControlCommand,
            IsInteractiveCommand = dataModel.IsInteractiveCommand
        };
    }

    /// <summary>
    /// The two flags go into the constructor in the order control, interactive; BundlingIdentifier
    /// is set through the initializer.
    /// </summary>
    public static HIChipCommand FromDto(this HIChipCommandDTOv2 dto)
    {
        if (dto is null)
        {
            return null;
        }

        return new HIChipCommand(dto.IsControlCommand, dto.IsInteractiveCommand)
        {
            Input = dto.Input?.ToDictionary(k => k.Key, v => v.Value),
            Output = dto.Output?.ToDictionary(k => k.Key, v => v.Value),
            CommandName = dto.CommandName,
            BundlingIdentifier = dto.BundlingIdentifier
        };
    }

    /// <summary>
    /// PersistanceOption uses the v1 enum mapping, while v2 and v3 use ToDtoV2. Null entries in
    /// ChipEffectInfo are kept as null explicitly, because the private ChipEffectResult converter
    /// has no null guard and would dereference them. HiidData goes through
    /// FunctionArgumentConverter.
    /// </summary>
    public static HIConfigurationChipCommandDTOv1 ToDtoV1(this HIConfigurationChipCommand dataModel)
    {
        if (dataModel is null)
        {
            return null;
        }

        return new HIConfigurationChipCommandDTOv1
        {
            DetectInfo = dataModel.DetectInfo?.ToDictionary(k => k.Key, v => v.Value),
            HiidData = FunctionArgumentConverter.ToDto(dataModel.HiidData),
            PersistanceOption = dataModel.PersistanceOption.ToDtoV1(),
            ChipEffectInfo = dataModel.ChipEffectInfo?.Select(e => e is null ? null : e.ToDto())
                .ToArray(),
            FittingSystemDataInfo = dataModel.FittingSystemDataInfo?.ToDictionary(kv => kv.Key, kv => kv.Value),
            FittingSystemDataCheckSum = dataModel.FittingSystemDataCheckSum
        };
    }

    /// <summary>
    /// Same as v2 plus EndUserSettings. That value is assigned by reference, so the DTO shares the
    /// model's instance.
    /// </summary>
    public static HIConfigurationChipCommandDTOv3 ToDtoV3(this HIConfigurationChipCommand dataModel)
    {
        if (dataModel is null)
        {
            return null;
        }

        return new HIConfigurationChipCommandDTOv3
        {
            DetectInfo = dataModel.DetectInfo?.ToDictionary(k => k.Key, v => v.Value),
            HiidData = FunctionArgumentConverter.ToDto(dataModel.HiidData),
            PersistanceOption = dataModel.PersistanceOption.ToDtoV2(),
            ChipEffectInfo = dataModel.ChipEffectInfo?.Select(e => e is null ? null : e.ToDto())
                .ToArray(),
            EndUserSettings = dataModel.EndUserSettings,
            FittingSystemDataInfo = dataModel.FittingSystemDataInfo?.ToDictionary(kv => kv.Key, kv => kv.Value),
            FittingSystemDataCheckSum = dataModel.FittingSystemDataCheckSum
        };
    }

    /// <summary>
    /// Differs from v1 only in the PersistanceOption mapping, which uses ToDtoV2; EndUserSettings
    /// is not sent in this version.
    /// </summary>
    public static HIConfigurationChipCommandDTOv2 ToDtoV2(this HIConfigurationChipCommand dataModel)
    {
        if (dataModel is null)
        {
            return null;
        }

        return new HIConfigurationChipCommandDTOv2
        {
            DetectInfo = dataModel.DetectInfo?.ToDictionary(k => k.Key, v => v.Value),
            HiidData = FunctionArgumentConverter.ToDto(dataModel.HiidData),
            PersistanceOption = dataModel.PersistanceOption.ToDtoV2(),
            ChipEffectInfo = dataModel.ChipEffectInfo?.Select(e => e is null ? null : e.ToDto())
                .ToArray(),
            FittingSystemDataInfo = dataModel.FittingSystemDataInfo?.ToDictionary(kv => kv.Key, kv => kv.Value),
            FittingSystemDataCheckSum = dataModel.FittingSystemDataCheckSum
        };
    }

    /// <summary>
    /// DetectInfo is shallow-copied, but FittingSystemDataInfo is assigned directly, so the model
    /// reuses the DTO's instance. ChipEffectInfo becomes a List through the private converter.
    /// </summary>
    public static HIConfigurationChipCommand FromDto(this HIConfigurationChipCommandDTOv1 dto)
    {
        if (dto is null)
        {
            return null;
        }

        return new HIConfigurationChipCommand
        {
            DetectInfo = dto.DetectInfo?.ToDictionary(k => k.Key, v => v.Value),
            HiidData = FunctionArgumentConverter.FromDto(dto.HiidData),
            PersistanceOption = dto.PersistanceOption.FromDto(),
            ChipEffectInfo = dto.ChipEffectInfo?.Select(e => e.FromDto()).ToList(),
            FittingSystemDataInfo = dto.FittingSystemDataInfo,
            FittingSystemDataCheckSum = dto.FittingSystemDataCheckSum
        };
    }

    /// <summary>
    /// Same as the v1 reverse mapping; both DTO versions carry the same fields, and the difference
    /// is on the PersistanceOption side.
    /// </summary>
    public static HIConfigurationChipCommand FromDto(this HIConfigurationChipCommandDTOv2 dto)
    {
        if (dto is null)
        {
            return null;
        }

        return new HIConfigurationChipCommand
        {
            DetectInfo = dto.DetectInfo?.ToDictionary(k => k.Key, v => v.Value),
            HiidData = FunctionArgumentConverter.FromDto(dto.HiidData),
            PersistanceOption = dto.PersistanceOption.FromDto(),
            ChipEffectInfo = dto.ChipEffectInfo?.Select(e => e.FromDto()).ToList(),
            FittingSystemDataInfo = dto.FittingSystemDataInfo,
            FittingSystemDataCheckSum = dto.FittingSystemDataCheckSum
        };
    }

    /// <summary>
    /// Adds EndUserSettings, assigned by reference, on top of the v2 mapping.
    /// </summary>
    public static HIConfigurationChipCommand FromDto(this HIConfigurationChipCommandDTOv3 dto)
    {
        if (dto is null)
        {
            return null;
        }

        return new HIConfigurationChipCommand
        {
            DetectInfo = dto.DetectInfo?.ToDictionary(k => k.Key, v => v.Value),
            HiidData = FunctionArgumentConverter.FromDto(dto.HiidData),
            PersistanceOption = dto.PersistanceOption.FromDto(),
            EndUserSettings = dto.EndUserSettings,
            ChipEffectInfo = dto.ChipEffectInfo?.Select(e => e.FromDto()).ToList(),
            FittingSystemDataInfo = dto.FittingSystemDataInfo,
            FittingSystemDataCheckSum = dto.FittingSystemDataCheckSum
        };
    }

    /// <summary>
    /// Has no null guard; the HIConfiguration converters filter null elements before calling it.
    /// Value passes through HiidData.CopyHiidValue in this direction and in the reverse one.
    /// </summary>
    static ChipEffectResultDTOv1 ToDto(this ChipEffectResult dataModel)
    {
        return new ChipEffectResultDTOv1
        {
            Region = dataModel.Region,
            Scope = dataModel.Scope,
            ScopeRecord = dataModel.ScopeRecord,
            ParameterType = dataModel.ParameterType,
            Value = HiidData.CopyHiidValue(dataModel.Value),
            Name = dataModel.Name,
        };
    }

    /// <summary>
    /// Reverse field-by-field mapping; Value again goes through HiidData.CopyHiidValue.
    /// </summary>
    static ChipEffectResult FromDto(this ChipEffectResultDTOv1 dto)
    {
        return new ChipEffectResult
        {
            Region = dto.Region,
            Scope = dto.Scope,
            ScopeRecord = dto.ScopeRecord,
            ParameterType = dto.ParameterType,
            Value = HiidData.CopyHiidValue(dto.Value),
            Name = dto.Name,
        };
    }

    /// <summary>
    /// Parameters is shallow-copied into a new dictionary, and null stays null.
    /// </summary>
    public static IdentifyChipCommandDTOv1 ToDto(this IdentifyChipCommand dataModel)
    {
        if (dataModel is null)
        {
            return null;
        }

        return new IdentifyChipCommandDTOv1
        {
            Parameters = dataModel.Parameters?.ToDictionary(k => k.Key, v => v.Value)
        };
    }

    /// <summary>
    /// Reverse shallow copy of Parameters.
    /// </summary>
    public static IdentifyChipCommand FromDto(this IdentifyChipCommandDTOv1 dto)
    {
        if (dto is null)
        {
            return null;
        }

        return new IdentifyChipCommand
        {
            Parameters = dto.Parameters?.ToDictionary(k => k.Key, v => v.Value)
        };
    }

    /// <summary>
    /// Both application ids are converted through their own overloads. CanBootHi and SerialNumber
    /// are copied, and the token must render as a GUID string.
    /// </summary>
    public static InitializeDeviceUpdateSessionChipCommandDTOv1 ToDto(
        this InitializeDeviceUpdateSessionChipCommand dataModel)
    {
        if (dataModel is null)
        {
            return null;
        }

        return new InitializeDeviceUpdateSessionChipCommandDTOv1
        {
            SerialNumber = dataModel.SerialNumber,
            UpdateToken = Guid.Parse(dataModel.UpdateToken.ToString()),
            BootApplicationId = dataModel.BootApplicationId.ToDto(),
            CanBootHi = dataModel.CanBootHi,
            UpdateApplicationId = dataModel.UpdateApplicationId.ToDto()
        };
    }

    /// <summary>
    /// Reverse mapping; the DTO token string is parsed with Guid.Parse, which throws
    /// FormatException on malformed text.
    /// </summary>
    public static InitializeDeviceUpdateSessionChipCommand FromDto(
        this InitializeDeviceUpdateSessionChipCommandDTOv1 dto)
    {
        if (dto is null)
        {
            return null;
        }

        return new InitializeDeviceUpdateSessionChipCommand
        {
            SerialNumber = dto.SerialNumber,
            UpdateToken = Guid.Parse(dto.UpdateToken.ToString()),
            BootApplicationId = dto.BootApplicationId.FromDto(),
            CanBootHi = dto.CanBootHi,
            UpdateApplicationId = dto.UpdateApplicationId.FromDto()
        };
    }

    /// <summary>
    /// Program, Silent and OriginalProgram are copied one-to-one without conversion.
    /// </summary>
    public static ProgramChangeChipCommandDTOv1 ToDto(this ProgramChangeChipCommand dataModel)
    {
        if (dataModel is null)
        {
            return null;
        }

        return new ProgramChangeChipCommandDTOv1
        {
            Program = dataModel.Program,
            Silent = dataModel.Silent,
            OriginalProgram = dataModel.OriginalProgram
        };
    }

    /// <summary>
    /// One-to-one reverse copy of the three program-change fields.
    /// </summary>
    public static ProgramChangeChipCommand FromDto(this ProgramChangeChipCommandDTOv1 dto)
    {
        if (dto is null)
        {
            return null;
        }

        return new ProgramChangeChipCommand
        {
            Program = dto.Program,
            Silent = dto.Silent,
            OriginalProgram = dto.OriginalProgram
        };
    }

    /// <summary>
    /// RawData becomes a new array. Length and Offset are copied separately, and no check ties them
    /// to RawData's actual size.
    /// </summary>
    public static ReadRawBinaryChipCommandDTOv1 ToDto(this ReadRawBinaryChipCommand dataModel)
    {
        if (dataModel is null)
        {
            return null;
        }

        return new ReadRawBinaryChipCommandDTOv1
        {
            RawData = dataModel.RawData?.ToArray(),
            Length = dataModel.Length,
            Offset = dataModel.Offset
        };
    }

    /// <summary>
    /// Reverse mapping; RawData is copied into a new array and null stays null.
    /// </summary>
    public static ReadRawBinaryChipCommand FromDto(this ReadRawBinaryChipCommandDTOv1 dto)
    {
        if (dto is null)
        {
            return null;
        }

        return new ReadRawBinaryChipCommand
        {
            RawData = dto.RawData?.ToArray(),
            Length = dto.Length,
            Offset = dto.Offset
        };
    }

    /// <summary>
    /// The reset option is translated by its enum overload; that is the command's only field.
    /// </summary>
    public static ResetChipCommandDTOv1 ToDto(this ResetChipCommand dataModel)
    {
        if (dataModel is null)
        {
            return null;
        }

        return new ResetChipCommandDTOv1
        {
            ResetOption = dataModel.ResetOption.ToDto()
        };
    }

    /// <summary>
    /// Reverse translation of the reset option.
    /// </summary>
    public static ResetChipCommand FromDto(this ResetChipCommandDTOv1 dto)
    {
        if (dto is null)
        {
            return null;
        }

        return new ResetChipCommand
        {
            ResetOption = dto.ResetOption.FromDto()
        };
    }

    /// <summary>
    /// Volume is copied as is; no range is enforced here.
    /// </summary>
    public static SideRecognitionBeepsChipCommandDTOv1 ToDto(this SideRecognitionBeepsChipCommand dataModel)
    {
        if (dataModel is null)
        {
            return null;
        }

        return new SideRecognitionBeepsChipCommandDTOv1
        {
            Volume = dataModel.Volume
        };
    }

    /// <summary>
    /// Reverse copy of Volume.
    /// </summary>
    public static SideRecognitionBeepsChipCommand FromDto(this SideRecognitionBeepsChipCommandDTOv1 dto)
    {
        if (dto is null)
        {
            return null;
        }

        return new SideRecognitionBeepsChipCommand
        {
            Volume = dto.Volume
        };
    }

    /// <summary>
    /// The bonding option is translated by its enum overload.
    /// </summary>
    public static UpdateBondingChipCommandDTOv1 ToDto(this UpdateBondingChipCommand dataModel)
    {
        if (dataModel is null)
        {
            return null;
        }

        return new UpdateBondingChipCommandDTOv1
        {
            BondingOption = dataModel.BondingOption.ToDto()
        };
    }

    /// <summary>
    /// Reverse translation of the bonding option.
    /// </summary>
    public static UpdateBondingChipCommand FromDto(this UpdateBondingChipCommandDTOv1 dto)
    {
        if (dto is null)
        {
            return null;
        }

        return new UpdateBondingChipCommand
        {
            BondingOption = dto.BondingOption.FromDto()
        };
    }

    /// <summary>
    /// The v1 shape has only the variable names, as a new array, and a shallow copy of the values
    /// map. HiidVersion and EsPlatformTargetUid are not sent.
    /// </summary>
    public static ReadHiidChipCommandDTOv1 ToDtoV1(this ReadHiidChipCommand dataModel)
    {
        if (dataModel is null)
        {
            return null;
        }

        return new ReadHiidChipCommandDTOv1
        {
            HiidVariableNames = dataModel.HiidVariableNames?.ToArray(),
            HiidVariableValues = dataModel.HiidVariableValues?.ToDictionary(k => k.Key,
                v => v.Value)
        };
    }

    /// <summary>
    /// Builds a model from v1 without a version or platform target.
    /// </summary>
    public static ReadHiidChipCommand FromDto(this ReadHiidChipCommandDTOv1 dto)
    {
        if (dto is null)
        {
            return null;
        }

        return new ReadHiidChipCommand
        {
            HiidVariableNames = dto.HiidVariableNames?.ToArray(),
            HiidVariableValues = dto.HiidVariableValues?.ToDictionary(k => k.Key,
                v => v.Value)
        };
    }

    /// <summary>
    /// HiidVersion is sent as its string form, for example a Version of 2.1 becomes "2.1"; a null
    /// version stays null.
    /// </summary>
    public static ReadHiidChipCommandDTOv2 ToDtoV2(this ReadHiidChipCommand dataModel)
    {
        if (dataModel is null)
        {
            return null;
        }

        return new ReadHiidChipCommandDTOv2
        {
            HiidVariableNames = dataModel.HiidVariableNames?.ToArray(),
            HiidVariableValues = dataModel.HiidVariableValues?.ToDictionary(k => k.Key,
                v => v.Value),
            HiidVersion = dataModel.HiidVersion == null ? null : dataModel.HiidVersion.ToString(),
            EsPlatformTargetUid = dataModel.EsPlatformTargetUid,
        };
    }

    /// <summary>
    /// Null or empty version text gives a null HiidVersion. Anything else must satisfy
    /// Version.Parse: "2.1" parses, while "2" throws ArgumentException because a major and minor
    /// part are required.
    /// </summary>
    public static ReadHiidChipCommand FromDto(this ReadHiidChipCommandDTOv2 dto)
    {
        if (dto is null)
        {
            return null;
        }

        return new ReadHiidChipCommand
        {
            HiidVariableNames = dto.HiidVariableNames?.ToArray(),
            HiidVariableValues = dto.HiidVariableValues?.ToDictionary(k => k.Key,
                v => v.Value),
            HiidVersion = string.IsNullOrEmpty(dto.HiidVersion) ? null : Version.Parse(dto.HiidVersion),
            EsPlatformTargetUid = dto.EsPlatformTargetUid,
        };
    }

    /// <summary>
    /// ChipParameters is shallow-copied, and HiidData goes through FunctionArgumentConverter.
    /// </summary>
    public static WriteHiidChipCommandDTOv1 ToDto(this WriteHiidChipCommand dataModel)
    {
        if (dataModel is null)
        {
            return null;
        }

        return new WriteHiidChipCommandDTOv1
        {
            ChipParameters = dataModel.ChipParameters?.ToDictionary(k => k.Key, v => v.Value),
            HiidData = FunctionArgumentConverter.ToDto(dataModel.HiidData)
        };
    }

    /// <summary>
    /// Reverse mapping using FunctionArgumentConverter.FromDto for HiidData.
    /// </summary>
    public static WriteHiidChipCommand FromDto(this WriteHiidChipCommandDTOv1 dto)
    {
        if (dto is null)
        {
            return null;
        }

        return new WriteHiidChipCommand
        {
            ChipParameters = dto.ChipParameters?.ToDictionary(k => k.Key, v => v.Value),
            HiidData = FunctionArgumentConverter.FromDto(dto.HiidData)
        };
    }

    /// <summary>
    /// Each service tuple maps Item1 to Id and rebuilds Item2 as a new Version from its string. A
    /// null version is replaced with new Version(), which is 0.0. For example, (7, 1.2) becomes Id
    /// 7 with Version 1.2, and (7, null) becomes Id 7 with Version 0.0, so a null version does not
    /// survive a round trip.
    /// </summary>
    public static ServiceDiscoveryChipCommandDTOv1 ToDto(this ServiceDiscoveryChipCommand dataModel)
    {
        if (dataModel is null)
        {
            return null;
        }

        return new ServiceDiscoveryChipCommandDTOv1
        {
            Services = dataModel.Services?.Select(x => new ServiceDTOv1
            {
                Id = x.Item1,
                Version = x.Item2 != null ? new Version(x.Item2.ToString()) : new Version(),
            }).ToList(),
        };
    }

    /// <summary>
    /// Instead of assigning a list, this appends to the Services collection the new command already
    /// exposes. Nothing is added when the DTO's list is null or empty, so both cases produce the
    /// command's initial Services. Null versions again become 0.0.
    /// </summary>
    public static ServiceDiscoveryChipCommand FromDto(this ServiceDiscoveryChipCommandDTOv1 dto)
    {
        if (dto is null)
        {
            return null;
        }

        var chipCommand = new ServiceDiscoveryChipCommand();

        if (dto.Services != null && dto.Services.Any())
        {
            chipCommand.Services.AddRange(dto.Services?.Select(
                x => (x.Id, x.Version != null ? new Version(x.Version.ToString()) : new Version()))
            ?? Array.Empty<(uint, Version)>());
        }

        return chipCommand;
    }

    /// <summary>
    /// Turns an event subscription request into a one-command HI package. The events are flattened
    /// into pairs in event_info: events {5, 2} and {9, 1} become [5, 2, 9, 1].
    /// ConvertToEventChipCommandDTOv1 reads the array back the same way. dto.Events is enumerated
    /// without a null check, so it must be non-null.
    /// </summary>
    public static HICommandPackageChipCommand FromDto(this EventChipCommandDTOv1 dto)
    {
        if (dto is null)
        {
            return null;
        }

        var eventInfo = new List<int>();

        foreach (EventDTOv1 evt in dto.Events)
        {
            eventInfo.Add(evt.ServiceId);
            eventInfo.Add(evt.EventHandleId);
        }

        // The second constructor flag is the interactive one, matching the v2 converter's argument
        // order, so this command is interactive and not a control command. Output starts as an
        // empty dictionary rather than null.
        HIChipCommand hiCommand = new HIChipCommand(false, true)
        {
            CommandName = dto.Subscribe
                ? "subscription_service.subscribe"
                : "subscription_service.unsubscribe",
            Input = new Dictionary<string, object>() { { "event_info", eventInfo.ToArray() } },
            Output = new Dictionary<string, object>()
        };

        // An interactive session is the minimum, and the session is kept afterwards with
        // Persistent.
        return new HICommandPackageChipCommand()
        {
            Commands = new HIChipCommand[] { hiCommand },
            MinimumRequiredSession = SessionType.Interactive,
            PostExecutionHiSessionBehaviour = PostExecutionHiSessionBehaviour.Persistent
        };
    }

    /// <summary>
    /// If no command name starts with "subscription_service", the result is a regular v1 package.
    /// An empty command list also takes this branch, because All is true for an empty sequence.
    /// Commands is a deferred Select over the model's commands, converted when the DTO is
    /// enumerated. KeepSession is true only for Persistent.
    /// </summary>
    public static ChipCommandDTOv1 ToDtoV1(this HICommandPackageChipCommand dataModel)
    {
        if (dataModel is null)
        {
            return null;
        }

        // The prefix test is ordinal and case-sensitive, so "Subscription_service.x" counts as a
        // regular command.
        if (dataModel.Commands.All(x => !x.CommandName.StartsWith("subscription_service", StringComparison.Ordinal)))
        {
            return new HICommandPackageChipCommandDTOv1
            {
                Commands = dataModel.Commands?.Select(x => x.ToDtoV1()),
                KeepSession = dataModel.PostExecutionHiSessionBehaviour == PostExecutionHiSessionBehaviour.Persistent,
                MinimumRequiredSession = dataModel.MinimumRequiredSession.ToDtoV2()
            };
        }
        else
        {
            // Any subscription command sends the whole package down the event path, which accepts
            // only a single command.
            return ConvertToEventChipCommandDTOv1(dataModel);
        }
    }

    /// <summary>
    /// KeepSession true maps to Persistent and false to RestoreToPrevious. A model that had another
    /// behaviour than those two comes back as RestoreToPrevious after a round trip. Commands are
    /// converted lazily through the v1 command converter, so every flag comes back false.
    /// </summary>
    public static HICommandPackageChipCommand FromDto(this HICommandPackageChipCommandDTOv1 dto)
    {
        if (dto is null)
        {
            return null;
        }

        return new HICommandPackageChipCommand()
        {
            Commands = dto.Commands?.Select(x => x.FromDto()),
            MinimumRequiredSession = dto.MinimumRequiredSession.FromDtoV2(),
            PostExecutionHiSessionBehaviour = dto.KeepSession
                ? PostExecutionHiSessionBehaviour.Persistent
                : PostExecutionHiSessionBehaviour.RestoreToPrevious
        };
    }

    /// <summary>
    /// Same split as v1, but the commands use ToDtoV2, which keeps the flags and
    /// BundlingIdentifier. Subscription packages produce the same event DTO as in v1.
    /// </summary>
    public static ChipCommandDTOv1 ToDtoV2(this HICommandPackageChipCommand dataModel)
    {
        if (dataModel is null)
        {
            return null;
        }

        if (dataModel.Commands.All(x => !x.CommandName.StartsWith("subscription_service", StringComparison.Ordinal)))
        {
            return new HICommandPackageChipCommandDTOv2
            {
                Commands = dataModel.Commands?.Select(x => x.ToDtoV2()),
                KeepSession = dataModel.PostExecutionHiSessionBehaviour == PostExecutionHiSessionBehaviour.Persistent,
                MinimumRequiredSession = dataModel.MinimumRequiredSession.ToDtoV2()
            };
        }
        else
        {
            return ConvertToEventChipCommandDTOv1(dataModel);
        }
    }

    /// <summary>
    /// Reverse of v2; the commands regain their flags through the v2 command converter.
    /// </summary>
    public static HICommandPackageChipCommand FromDto(this HICommandPackageChipCommandDTOv2 dto)
    {
        if (dto is null)
        {
            return null;
        }

        return new HICommandPackageChipCommand()
        {
            Commands = dto.Commands?.Select(x => x.FromDto()),
            MinimumRequiredSession = dto.MinimumRequiredSession.FromDtoV2(),
            PostExecutionHiSessionBehaviour = dto.KeepSession
                ? PostExecutionHiSessionBehaviour.Persistent
                : PostExecutionHiSessionBehaviour.RestoreToPrevious
        };
    }

    /// <summary>
    /// v3 carries PostExecutionHiSessionBehaviour itself instead of a KeepSession bool. It has no
    /// subscription branch, so subscription commands are sent as ordinary v2 commands.
    /// </summary>
    public static HICommandPackageChipCommandDTOv3 ToDtoV3(this HICommandPackageChipCommand dataModel)
    {
        if (dataModel is null)
        {
            return null;
        }

        return new HICommandPackageChipCommandDTOv3
        {
            Commands = dataModel.Commands?.Select(x => x.ToDtoV2()),
            MinimumRequiredSession = dataModel.MinimumRequiredSession.ToDtoV2(),
            PostExecutionHiSessionBehaviour = dataModel.PostExecutionHiSessionBehaviour.ToDto()
        };
    }

    /// <summary>
    /// Reached only when at least one command has the subscription prefix. A single-command package
    /// therefore selects that command. A package with more than one command falls through to
    /// InvalidOperationException. Count() and SingleOrDefault each enumerate Commands separately.
    /// </summary>
    static ChipCommandDTOv1 ConvertToEventChipCommandDTOv1(HICommandPackageChipCommand dataModel)
    {
        if (dataModel.Commands.Count() == 1)
        {
            var hiCommand = dataModel
                .Commands
                .SingleOrDefault(x => x.CommandName.StartsWith("subscription_service", StringComparison.Ordinal));

            if (hiCommand is not null)
            {
                var eventList = new List<EventDTOv1>();

                object tmp;
                // A missing event_info key, or a value that isn't an int[], leaves the event list
                // empty. The subscribe flag is still derived from the command name.
                if (hiCommand.Input.TryGetValue("event_info", out tmp))
                {
                    if (tmp is int[] eventInfo)
                    {
                        // Walks the flat array in pairs, the reverse of the flattening above: [5,
                        // 2, 9, 1] yields events {5, 2} and {9, 1}. An odd length makes
                        // eventInfo[i + 1] throw IndexOutOfRangeException. The handle is narrowed
                        // to byte, so in an unchecked context 300 becomes 44.
                        for (int i = 0; i < eventInfo.Length; i += 2)
                        {
                            eventList
                            .Add(
                                new EventDTOv1()
                                {
                                    ServiceId = eventInfo[i],
                                    EventHandleId = (byte)eventInfo[i + 1]
                                });
                        }
                    }
                }

                // Subscribe is true only for the exact name "subscription_service.subscribe"; any
                // other name with the prefix, including the unsubscribe name, gives false.
                return new EventChipCommandDTOv1
                {
                    Events = eventList,
                    Subscribe = hiCommand.CommandName == "subscription_service.subscribe"
                };
            }
        }

        throw new InvalidOperationException("Bundling not supported for mixed subscription and non-subscription commands");
    }

    /// <summary>
    /// Reverse of v3: PostExecutionHiSessionBehaviour is converted directly, with no collapse to a
    /// bool, and commands go lazily through the v2 command converter.
    /// </summary>
    public static HICommandPackageChipCommand FromDto(this HICommandPackageChipCommandDTOv3 dto)
    {
        if (dto is null)
        {
            return null;
        }

        return new HICommandPackageChipCommand()
        {
            Commands = dto.Commands?.Select(x => x.FromDto()),
            MinimumRequiredSession = dto.MinimumRequiredSession.FromDtoV2(),
            PostExecutionHiSessionBehaviour = dto.PostExecutionHiSessionBehaviour.FromDto()
        };
    }

    /// <summary>
    /// Reuses the private DeviceUpdatePackage converter. Adds PackageCategory through its enum
    /// overload, and applies the usual Guid.Parse round trip to the token.
    /// </summary>
    public static ApplyDeviceDataUpdatePackageChipCommandDTOv1 ToDto(this ApplyDeviceDataUpdatePackageChipCommand dataModel)
    {
        if (dataModel is null)
        {
            return null;
        }

        return new ApplyDeviceDataUpdatePackageChipCommandDTOv1
        {
            UpdateToken = Guid.Parse(dataModel.UpdateToken.ToString()),
            DeviceUpdatePackage = dataModel.DeviceUpdatePackage?.ToDto(),
            PackageCategory = dataModel.PackageCategory.ToDto()
        };
    }

    /// <summary>
    /// Reverse mapping; the token string from the DTO must parse as a GUID.
    /// </summary>
    public static ApplyDeviceDataUpdatePackageChipCommand FromDto(this ApplyDeviceDataUpdatePackageChipCommandDTOv1 dto)
    {
        if (dto is null)
        {
            return null;
        }

        return new ApplyDeviceDataUpdatePackageChipCommand
        {
            UpdateToken = Guid.Parse(dto.UpdateToken.ToString()),
            DeviceUpdatePackage = dto.DeviceUpdatePackage?.FromDto(),
            PackageCategory = dto.PackageCategory.FromDto(),
        };
    }

    /// <summary>
    /// Data is shallow-copied into a new dictionary, and the category goes through its enum
    /// overload.
    /// </summary>
    public static GetCurrentDeviceDataUpdatePackageChipCommandDTOv1 ToDto(
        this GetCurrentDeviceDataUpdatePackageChipCommand dataModel)
    {
        if (dataModel is null)
        {
            return null;
        }

        return new GetCurrentDeviceDataUpdatePackageChipCommandDTOv1 
        {
            PackageCategory = dataModel.PackageCategory.ToDto(),
            Data = dataModel.Data?.ToDictionary(k => k.Key, v => v.Value)
        };
    }

    /// <summary>
    /// Reverse mapping with a shallow copy of Data.
    /// </summary>
    public static GetCurrentDeviceDataUpdatePackageChipCommand FromDto(
        this GetCurrentDeviceDataUpdatePackageChipCommandDTOv1 dto)
    {
        if (dto is null)
        {
            return null;
        }

        return new GetCurrentDeviceDataUpdatePackageChipCommand 
        {
            PackageCategory = dto.PackageCategory.FromDto(),
            Data = dto.Data?.ToDictionary(k => k.Key, v => v.Value)
        };

    }

    /// <summary>
    /// Unlike the other update commands, UpdateToken is assigned directly with no Guid.Parse round
    /// trip. The status is converted by its own overload.
    /// </summary>
    public static GetDeviceDataUpdateStatusChipCommandDTOv1 ToDto(
        this GetDeviceDataUpdateStatusChipCommand dataModel)
    {
        if (dataModel is null)
        {
            return null;
        }

        return new GetDeviceDataUpdateStatusChipCommandDTOv1 
        {
            UpdateToken = dataModel.UpdateToken,
            DeviceDataUpdateStatus = dataModel.DeviceDataUpdateStatus.ToDto(),
        };
    }

    /// <summary>
    /// Direct reverse copy of the token, plus conversion of the status.
    /// </summary>
    public static GetDeviceDataUpdateStatusChipCommand FromDto(
        this GetDeviceDataUpdateStatusChipCommandDTOv1 dto)
    {
        if (dto is null)
        {
            return null;
        }

        return new GetDeviceDataUpdateStatusChipCommand 
        {
            UpdateToken = dto.UpdateToken,
            DeviceDataUpdateStatus = dto.DeviceDataUpdateStatus.FromDto(),            
        };

    }

    /// <summary>
    /// KeyId is copied verbatim.
    /// </summary>
    public static GetKeyIdChipCommandDTOv1 ToDto(this GetKeyIdChipCommand dataModel)
    {
        if (dataModel is null)
        {
            return null;
        }

        return new GetKeyIdChipCommandDTOv1()
        {
            KeyId = dataModel.KeyId,
        };
    }

    /// <summary>
    /// Verbatim reverse copy of KeyId.
    /// </summary>
    public static GetKeyIdChipCommand FromDto(this GetKeyIdChipCommandDTOv1 dto)
    {
        if (dto is null)
        {
            return null;
        }

        return new GetKeyIdChipCommand()
        {
            KeyId = dto.KeyId,
        };
    }
}
