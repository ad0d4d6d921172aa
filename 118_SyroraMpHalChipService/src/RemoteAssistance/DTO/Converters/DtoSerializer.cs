/*
 * Converts HAL packages and chip commands to and from JSON by mapping them onto versioned DTO
 * types, and passes any other type straight to System.Text.Json. Serialization chooses a branch
 * from the runtime type of the value, while deserialization chooses from the requested generic
 * type. The function-package wire format depends on the version negotiated with the remote side,
 * which is read from the injected provider on every call, so both ends must use the same
 * negotiated version.
 */
namespace Syrora.MpHal.ChipService.RemoteAssistance.DTO.Converters
{
    using System.Linq;
    using System.Text.Json;
    using Syrora.MpHal.ChipService.RemoteAssistance.DTO.ChipCommands;
    using Syrora.MpHal.ChipService.RemoteAssistance.DTO.FunctionArguments;
    using Syrora.MpHal.HardwareAbstractionInterfaces;

    public class DtoSerializer
    {
        private readonly IRemoteNegotiatedVersionProvider versionProvider;

        public DtoSerializer(IRemoteNegotiatedVersionProvider versionProvider)
        {
            this.versionProvider = versionProvider ?? throw new System.ArgumentNullException(nameof(versionProvider));
        }

        public string SerializeUsingDto<TData>(TData data, JsonSerializerOptions options)
        {
            switch (data)
            {
                case HalFunctionPackage halFunctionPackage:
                    {
                        // Versions at or above Release24Q2 use the v2 DTO and all older versions
                        // use v1; deserialization checks the same threshold, so text written under
                        // one version and read under the other would be parsed with the wrong
                        // shape.
                        if (this.versionProvider.GetNegotiatedVersion() >= HalVersionMapping.Release24Q2)
                        {
                            HalFunctionPackageDTOv2 halFunctionPackageDTOv2 = HalPackageConverter.ToDtoV2(halFunctionPackage, this.versionProvider);
                            return JsonSerializer.Serialize(halFunctionPackageDTOv2, options);
                        }
                        HalFunctionPackageDTOv1 halFunctionPackageDTOv1 = HalPackageConverter.ToDtoV1(halFunctionPackage, this.versionProvider);
                        return JsonSerializer.Serialize(halFunctionPackageDTOv1, options);
                    }
                case HalControlPackage halControlPackage:
                    {
                        HalControlPackageDTOv1 halControlPackageDTOv1 = HalPackageConverter.ToDto(halControlPackage);
                        return JsonSerializer.Serialize(halControlPackageDTOv1, options);
                    }
                case ChipCommandFunctionArgument chipCommandFunctionArgument:
                    {
                        ChipCommandFunctionArgumentDTOv1 functionArgumentDTOv1 = FunctionArgumentConverter.ToDto(chipCommandFunctionArgument, this.versionProvider);
                        return JsonSerializer.Serialize(functionArgumentDTOv1, options);
                    }
                // This case also matches any subclass instance, since type patterns accept derived
                // types, so every chip command goes through the v1 DTO.
                case ChipCommand chipCommand:
                    {
                        ChipCommandDTOv1 chipCommandDTOV1 = FunctionArgumentConverter.ToDto(chipCommand, this.versionProvider);
                        return JsonSerializer.Serialize(chipCommandDTOV1, options);
                    }
                // An array is not matched by the single-command case above, so each element is
                // converted separately and the result is written as a JSON array.
                case ChipCommand[] chipCommandArray:
                    {
                        ChipCommandDTOv1[] chipCommandDTOV1Array = chipCommandArray.Select(x => FunctionArgumentConverter.ToDto(x, this.versionProvider)).ToArray();
                        return JsonSerializer.Serialize(chipCommandDTOV1Array, options);
                    }
                // Values of any type not listed above go here, and so does a null value, because
                // type patterns never match null.
                default:
                    return JsonSerializer.Serialize(data, options);
            }
        }

        /// <summary>
        /// The branch is chosen from TData alone, not from the JSON contents, so the caller must
        /// ask for the type that was written.
        /// </summary>
        public TData DeserializeUsingDto<TData>(string data, JsonSerializerOptions options)
        {
            System.Type targetType = typeof(TData);
            object deserializedData;
            if (targetType == typeof(HalFunctionPackage))
            {
                if (this.versionProvider.GetNegotiatedVersion() >= HalVersionMapping.Release24Q2)
                {
                    HalFunctionPackageDTOv2? halFunctionPackageDTOv2 = JsonSerializer.Deserialize<HalFunctionPackageDTOv2>(data, options);
                    deserializedData = halFunctionPackageDTOv2 == null ? null : HalPackageConverter.FromDtoV2(halFunctionPackageDTOv2);
                }
                else
                {
                    HalFunctionPackageDTOv1? halFunctionPackageDTOv1 = JsonSerializer.Deserialize<HalFunctionPackageDTOv1>(data, options);
                    deserializedData = halFunctionPackageDTOv1 == null ? null : HalPackageConverter.FromDtoV1(halFunctionPackageDTOv1);
                }
            }
            else if (targetType == typeof(HalControlPackage))
            {
                HalControlPackageDTOv1? halControlPackageDTOv1 = JsonSerializer.Deserialize<HalControlPackageDTOv1>(data, options);
                deserializedData = halControlPackageDTOv1 == null ? null : HalPackageConverter.FromDto(halControlPackageDTOv1);
            }
            else if (targetType == typeof(ChipCommandFunctionArgument))
            {
                ChipCommandFunctionArgumentDTOv1? functionArgumentDTOv1 = JsonSerializer.Deserialize<ChipCommandFunctionArgumentDTOv1>(data, options);
                deserializedData = functionArgumentDTOv1 == null ? null : FunctionArgumentConverter.FromDto(functionArgumentDTOv1);
            }
            else if (targetType == typeof(ChipCommand) || targetType.IsSubclassOf(typeof(ChipCommand)))
            {
                ChipCommandDTOv1? chipCommandDTOV1 = JsonSerializer.Deserialize<ChipCommandDTOv1>(data, options);
                deserializedData = chipCommandDTOV1 == null ? null : FunctionArgumentConverter.FromDto(chipCommandDTOV1);
            }
            else if (targetType == typeof(ChipCommand[]))
            {
                ChipCommandDTOv1[]? chipCommandDTOV1Array = JsonSerializer.Deserialize<ChipCommandDTOv1[]>(data, options);
                // Null entries in the JSON array stay null instead of being passed to the
                // converter.
                deserializedData = chipCommandDTOV1Array == null ? null : chipCommandDTOV1Array.Select(x => x == null ? null : FunctionArgumentConverter.FromDto(x)).ToArray();
            }
            else
            {
                // Types without a DTO mapping are read directly, skipping the cast below.
                return JsonSerializer.Deserialize<TData>(data, options);
            }
            // A JSON null leaves deserializedData null, and casting null to a reference type TData
            // returns null rather than throwing.
            return (TData)deserializedData;
        }
    }
}
