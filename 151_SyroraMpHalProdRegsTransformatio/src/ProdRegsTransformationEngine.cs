/*
 * Turns HIID or device data into effect selections by building transformation plans and running
 * them against an input provider. It also converts device data to and from a serialized,
 * checksummed fitting-system form. For device data, HIID properties are collected first: the HIPC
 * conversion, overlaid with the device's own selection. The hardware and product-registry plans
 * are then built and executed, and their outputs are concatenated. Plan-building failures are
 * wrapped as parser exceptions and plan-execution failures as execution exceptions. Logger calls
 * are null-conditional, so a null logger only switches off sensors.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Syrora.MpHal.EffectsTransformationEngine;
using Syrora.MpHal.HardwareAbstractionInterfaces;
using Syrora.MpHal.HardwareAbstractionInterfaces.Exceptions;
using Syrora.MpHal.HearingInstrumentContracts;
using Syrora.MpHal.LoggingInterface;
using Syrora.MpHal.ProdRegsTransformationEngine.Extensions;
using Syrora.MpHal.ProdRegsTransformationEngine.ProductRegistry;
using Syrora.MpHal.ProdRegsTransformationEngine.Serialization;
using Syrora.MpHal.ProdRegsTransformationEngine.Transformation.InputProvider;
using Syrora.MpHal.ProdRegsTransformationEngine.Transformation.Plan;
using Syrora.MpHal.ProdRegsTransformationEngine.Transformation.PlanFactory;

namespace Syrora.MpHal.ProdRegsTransformationEngine;

internal class ProdRegsTransformationEngine : IProdRegsTransformationEngine
{
    private readonly IInternalProdRegsFactory internalProdRegsFactory;
    private readonly ITransformationPlanFactory transformationPlanFactory;
    private readonly IDeviceDataSerializer deviceDataSerializer;
    private readonly ITransformationModelProvider transformationModelProvider;
    private readonly IHiidDataUpdater hiidDataUpdater;
    private readonly ILogger logger;

    public ProdRegsTransformationEngine(IInternalProdRegsFactory internalProdRegsFactory, ITransformationPlanFactory transformationPlanFactory, IDeviceDataSerializer deviceDataSerializer, ITransformationModelProvider transformationModelProvider, IHiidDataUpdater hiidDataUpdater, ILogger<ProdRegsTransformationEngine> logger)
    {
        this.internalProdRegsFactory = internalProdRegsFactory;
        this.transformationPlanFactory = transformationPlanFactory;
        this.deviceDataSerializer = deviceDataSerializer;
        this.transformationModelProvider = transformationModelProvider;
        this.hiidDataUpdater = hiidDataUpdater;
        this.logger = logger;
    }

    /// <inheritdoc />
    public EffectSelectionContainer TransformToEffects(HiidData hiidData)
    {
        logger?.Sensor(hiidData, "TransformToEffectsIn");
        EffectSelectionContainer result;
        IEnumerable<EffectSelection> effectSelections;

        using (logger?.CreatePerformanceSensor("HwTransformation", nameof(TransformToEffects)))
        {
            ITransformationPlan hwTransformationPlan;

            // Only the hardware plan is built for bare HIID data. There is no product registry in
            // this path, so ProdRegsInputProvider stays null and the configuration provider
            // receives no HIPC configuration.
            try
            {
                // Part 1: Hw transformation plan
                hwTransformationPlan = transformationPlanFactory.CreateHwTransformationPlan(hiidData.Properties);
            }
            catch (Exception ex)
            {
                throw ProdRegsTransformationException.CreateParserException(ex);
            }

            // Prepare input provider
            var inputProvider = new InputProvider
            {
                ProdRegsInputProvider = null,
                ConfigurationInputProvider = new ConfigurationInputProvider(transformationModelProvider, null, hiidData),
            };

            try
            {
                // Part 1. Execute Hw transformation on the effect selectors.
                effectSelections = hwTransformationPlan.Transform(inputProvider);
                // Failures while transforming are wrapped by CreateExecutionException, which adds
                // the transformation name, input and related entries taken from the inner
                // exception's Data.
                result = new EffectSelectionContainer
                {
                    EffectSelections = effectSelections,
                    HiidProperties = hiidData.Properties,
                };
            }
            catch (Exception ex)
            {
                throw ProdRegsTransformationException.CreateExecutionException(ex);
            }
        }

        logger?.Sensor(
            new ObjectsContainer
            {
                Objects = effectSelections,
            },
            "TransformToEffectsOut");

        return result;
    }

    /// <inheritdoc />
    public EffectSelectionContainer TransformToEffects(DeviceData deviceData)
    {
        using (logger?.CreatePerformanceSensor("ProdRegsTransformationEngine", nameof(TransformToEffects)))
        {
            // Collect hiid data
            var hiidData = CollectHiidData(deviceData);

            // Create transformation plans 
            var hwPlanTask = Task.Run(() => transformationPlanFactory.CreateHwTransformationPlan(hiidData.Properties));
            // Both plans are built on thread-pool tasks so their construction overlaps with
            // creating, populating and validating the product registry on this thread. Both tasks
            // read the same read-only HIID properties.
            var prodRegsPlanTask = Task.Run(() => transformationPlanFactory.CreateProdRegsTransformationPlan(hiidData.Properties));

            // Create product registry
            var internalProdRegs = internalProdRegsFactory.Create(hiidData.Properties);
            // The registry is populated from the device's production registries before Validate
            // runs and before GetValueLookup wraps it for the plans. Exceptions from these steps
            // are not wrapped as parser or execution exceptions.
            internalProdRegs.Populate(deviceData.ProdRegs);
            internalProdRegs.Validate();

            // Wrap the product registry in an input provider.
            var inputProvider = new InputProvider
            {
                ProdRegsInputProvider = new ProdRegsInputProvider(internalProdRegs.GetValueLookup()),
                ConfigurationInputProvider = new ConfigurationInputProvider(transformationModelProvider, deviceData.HipcConfiguration, hiidData),
            };

            ITransformationPlan hwTransformationPlan;
            ITransformationPlan prodRegsTransformationPlan;

            try
            {
                // Reading Result blocks until each task finishes and surfaces a plan-building
                // failure as an AggregateException. BuildMessage unwraps that to its inner
                // exception for the message.
                hwTransformationPlan = hwPlanTask.Result;
                prodRegsTransformationPlan = prodRegsPlanTask.Result;
            }
            catch (Exception ex)
            {
                throw ProdRegsTransformationException.CreateParserException(ex);
            }

            try
            {
                // Part 1.
                var effectSelections1 = hwTransformationPlan.Transform(inputProvider);

                // Part 2.
                var effectSelections2 = prodRegsTransformationPlan.Transform(inputProvider);

                // Combine result
                var allEffectSelections = effectSelections1.Concat(effectSelections2).ToList();
                // ToList above forces enumeration inside the try, so failures while producing
                // either plan's selections are also wrapped as execution exceptions. Hardware
                // selections come before product-registry selections in the list.
                return new EffectSelectionContainer
                {
                    EffectSelections = allEffectSelections,
                    HiidProperties = hiidData.Properties,
                };
            }
            catch (Exception ex)
            {
                throw ProdRegsTransformationException.CreateExecutionException(ex);
            }
        }
    }

    public FittingSystemData TransformToFittingSystemData(DeviceData data, Version hiidVersion, int esPlatformTargetUid)
    {
        ArgumentNullException.ThrowIfNull(data, nameof(data));

        logger?.Sensor(data, "TransformToFittingSystemDataIn");
        FittingSystemData result;

        using (logger?.CreatePerformanceSensor("ProdRegsTransformationEngine", nameof(TransformToFittingSystemData)))
        {
            // The checksum and size below are computed from this same array, which lets
            // TransformToDeviceData verify the payload when it is read back.
            var serializedValue = deviceDataSerializer.Serialize(data, esPlatformTargetUid);

            // The container version is always 0.1.0.
            result = new FittingSystemData
            {
                Version = new Version(0, 1, 0),
                Checksum = serializedValue.GetCheckSum(),
                Size = serializedValue.Length,
                SerializedData = serializedValue,
            };
        }

        logger?.Sensor(result, "TransformToFittingSystemDataOut");
        return result;
    }

    public DeviceData TransformToDeviceData(IReadOnlyDictionary<string, object> hipcConfiguration, FittingSystemData fittingSystemData, Version hiidVersion, Syrora.MpHal.HearingInstrumentContracts.HiidData detectedHiidData, int esPlatformTargetUid)
    {
        ArgumentNullException.ThrowIfNull(fittingSystemData, nameof(fittingSystemData));

        logger?.Sensor(fittingSystemData, "TransformToDeviceDataIn");
        Syrora.MpHal.HearingInstrumentContracts.DeviceData result;

        using (logger?.CreatePerformanceSensor("ProdRegsTransformationEngine", nameof(TransformToDeviceData)))
        {
            // Only the first Size bytes are checksummed, so bytes in SerializedData beyond the
            // recorded size do not affect verification. The value must equal the checksum stored
            // by TransformToFittingSystemData.
            var checksum = fittingSystemData.SerializedData.Take(fittingSystemData.Size).GetCheckSum();
            if (checksum != fittingSystemData.Checksum)
            {
                throw new CorruptedInstrumentException($"The checksum has a mismatch. Checksum calculated : {checksum}, checksum read: {fittingSystemData.Checksum}.");
            }

            // Deserialization runs only after the checksum has matched.
            result = deviceDataSerializer.Deserialize(hipcConfiguration, fittingSystemData.SerializedData, hiidVersion, esPlatformTargetUid);

            var allowedProperties = hiidDataUpdater.GetAllowedHiidSelectionProperties();
            // The loop checks keys against the original selection but writes into this copy, which
            // then replaces the selection's properties.
            var properties = result.HiidSelection.DeepCopyHiid();
            foreach (var key in allowedProperties)
            {
                // SelectionCriteriaContainer from HIDDD is read only
                // so we have to create its copy here to override value from fitting system data.
                if (detectedHiidData.Properties.TryGetValue(key, out var valueFromInstrument)
                    && !result.HiidSelection.Properties.ContainsKey(key))
                {
                    // Stored values win. If the instrument reports
                    // HIID.ApplicationStagingInfo.FittedSide and the deserialized selection lacks
                    // that key, the instrument value is added; if both have it, the stored value
                    // is kept. Keys outside the allowed list are never taken from the instrument.
                    properties[key] = valueFromInstrument;
                }
            }

            result.HiidSelection.Properties = properties;
        }

        logger?.Sensor(result, "TransformToDeviceDataOut");
        return result;
    }

    private HiidData CollectHiidData(DeviceData deviceData)
    {
        // As the user may have supplied a custom HIID version instead of the specific one from the detected HIPC,
        // we also need to copy multisource features to make production registries from custom HIID complete
        var hiidVersion = deviceData.HiidSelection?.Version;
        // When the selection or its version is null, GetHiidFromHipc receives a null version and
        // uses the provider's conversion without a version argument.
        var hiidProperties = hiidDataUpdater.GetHiidFromHipc(hiidVersion, deviceData.HipcConfiguration);

        foreach (var individualHiidProperty in deviceData.HiidSelection?.Properties ?? new Dictionary<string, object>())
        {
            // For the same key, selection values overwrite the converted HIPC values. Each value
            // is passed through CopyHiidValue before it is inserted.
            hiidProperties[individualHiidProperty.Key] = HiidData.CopyHiidValue(individualHiidProperty.Value);
        }

        // The ReadOnlyDictionary wrapper keeps the parallel plan-building tasks and the registry
        // factory from changing the shared properties through this object.
        return new HiidData
        {
            Version = hiidVersion,
            Properties = new System.Collections.ObjectModel.ReadOnlyDictionary<string, object>(hiidProperties),
        };
    }
}
