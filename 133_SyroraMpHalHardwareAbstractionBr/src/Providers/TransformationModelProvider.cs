/*
 * Serves a device's effects, production-register and hardware transformation models by combining
 * four query services. Methods taking HIID properties forward them to the hardware abstraction
 * model. Methods taking a HIPC configuration dictionary first rebuild it as a
 * HearingDeviceConfiguration with PropertyBaseConverter, then ask the HIPC, constants or
 * variability service. Optional selection dictionaries become SelectionGate arrays. Converter maps
 * the package results and HIID data to interface types, and everything else is returned as the
 * services return it. Apart from the four service references, no state is kept between calls.
 */
using Syrora.MpConfig;
using Syrora.MpHal.HardwareAbstractionBridge.Extensions;
using Syrora.MpHal.HardwareAbstractionInterfaces;
using Syrora.MpHal.HardwareAbstractionInterfaces.DataTypes;
using Syrora.MpHal.HearingInstrumentContracts;
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using HwTransformationsPackage = Syrora.MpHal.HardwareAbstractionInterfaces.DataTypes.HwTransformationsPackage;
using ProdRegsTransformationsPackage = Syrora.MpHal.HardwareAbstractionInterfaces.DataTypes.ProdRegsTransformationsPackage;

namespace Syrora.MpHal.HardwareAbstractionBridge.Providers;

/// <summary>
/// Every dependency is checked here, so a missing service fails when the container first builds
/// this singleton, not on first use.
/// </summary>
internal class TransformationModelProvider(IQueryHardwareAbstractionModel configurationModel, IQueryConstantsModel constantsModelService, IQueryHipcModel hipcModelService, IQueryVariabilityModel variabilityModelService)
        : ITransformationModelProvider
{
    private readonly IQueryHardwareAbstractionModel configurationModel = configurationModel ?? throw new ArgumentNullException(nameof(configurationModel));
    private readonly IQueryConstantsModel constantsModelService = constantsModelService ?? throw new ArgumentNullException(nameof(constantsModelService));
    private readonly IQueryHipcModel hipcModelService = hipcModelService ?? throw new ArgumentNullException(nameof(hipcModelService));
    private readonly IQueryVariabilityModel variabilityModelService = variabilityModelService ?? throw new ArgumentNullException(nameof(variabilityModelService));

    public XElement GetEffectsInterface(IReadOnlyDictionary<string, object> hiidProperties)
        => configurationModel.GetEffectsInterface(hiidProperties);

    public XElement GetEffectsTransformations(IReadOnlyDictionary<string, object> hiidProperties)
        => configurationModel.GetEffectsTransformations(hiidProperties);

    /// <summary>
    /// Forwards to the model's GetEffectsDataflows; only the casing of the name differs.
    /// </summary>
    public XElement[] GetEffectsDataFlows(IReadOnlyDictionary<string, object> hiidProperties)
        => configurationModel.GetEffectsDataflows(hiidProperties);

    public XElement[] GetEffectsWorkers(IReadOnlyDictionary<string, object> hiidProperties)
        => configurationModel.GetEffectsWorkers(hiidProperties);

    public XElement GetProdRegsMap(IReadOnlyDictionary<string, object> hiidProperties)
        => configurationModel.GetProdRegsMap(hiidProperties);

    public ProdRegsTransformationsPackage GetProdRegsTransformationsPackage(IReadOnlyDictionary<string, object> hiidProperties)
        => Converter.ToProdRegsTransformationsPackage(configurationModel.GetProdRegsTransformationsPackage(hiidProperties));

    public HwTransformationsPackage GetHwTransformationsPackage(IReadOnlyDictionary<string, object> hiidProperties)
        => Converter.ToHwTransformationsPackage(configurationModel.GetHwTransformationsPackage(hiidProperties));

    public XElement GetFdsmEffectsMappings(IReadOnlyDictionary<string, object> hiidProperties)
        => configurationModel.GetFdsmEffectsMappings(hiidProperties);

    public string[] GetSimulationEffects(IReadOnlyDictionary<string, object> hiidProperties)
        => configurationModel.GetSimulationEffects(hiidProperties);

    /// <summary>
    /// The only HIPC-facing method that takes no dictionary: the parameter name and value go to the
    /// HIPC service untouched.
    /// </summary>
    public string ConvertHiidPropertyToHipcEntity(string parameterName, object value)
        => hipcModelService.ConvertHiidPropertyToHipcEntity(parameterName, value);

    /// <summary>
    /// The dictionary becomes a HearingDeviceConfiguration and the HIPC service converts it.
    /// Converter then maps the resulting HiidConfiguration to HiidData, moving HiidVersion into
    /// Version. The overload below also passes a target version.
    /// </summary>
    public HiidData ConvertHipcConfigurationToHiid(IReadOnlyDictionary<string, object> hipcConfiguration)
        => Converter.ToHiidData(hipcModelService.ConvertHearingDeviceConfigurationToHiid(PropertyBaseConverter.ToHearingDeviceConfiguration(hipcConfiguration)));

    public HiidData ConvertHipcConfigurationToHiid(IReadOnlyDictionary<string, object> hipcConfiguration, Version version)
        => Converter.ToHiidData(hipcModelService.ConvertHearingDeviceConfigurationToHiid(PropertyBaseConverter.ToHearingDeviceConfiguration(hipcConfiguration), version));

    public string[] GetAvailableVents(IReadOnlyDictionary<string, object> hipcConfiguration)
        => hipcModelService.GetAvailableVents(PropertyBaseConverter.ToHearingDeviceConfiguration(hipcConfiguration));

    /// <summary>
    /// Each call rebuilds the HearingDeviceConfiguration from the dictionary. Nothing is cached, so
    /// repeated lookups on one configuration convert it again every time.
    /// </summary>
    public bool TryGetConstant<T>(string key, IReadOnlyDictionary<string, object> hipcConfiguration, out T constant)
        => constantsModelService.TryGetConstant<T>(key, PropertyBaseConverter.ToHearingDeviceConfiguration(hipcConfiguration), out constant);

    /// <summary>
    /// Arguments are evaluated left to right, so a null hipcConfiguration throws before the
    /// selection gates are converted. Any selection value that is not a double, int or string
    /// throws ArgumentException.
    /// </summary>
    public bool TryGetConstant<T>(string key, IReadOnlyDictionary<string, object> hipcConfiguration, IReadOnlyDictionary<string, object> selectionGates, out T constant)
        => constantsModelService.TryGetConstant<T>(key, PropertyBaseConverter.ToHearingDeviceConfiguration(hipcConfiguration), selectionGates.ToSelectionGateArray(), out constant);

    public T GetSelectionFrame<T>(string key, IReadOnlyDictionary<string, object> hipcConfiguration)
        => constantsModelService.GetSelectionFrame<T>(key, PropertyBaseConverter.ToHearingDeviceConfiguration(hipcConfiguration));

    public T GetConstant<T>(string key, IReadOnlyDictionary<string, object> hipcConfiguration)
        => constantsModelService.GetConstant<T>(key, PropertyBaseConverter.ToHearingDeviceConfiguration(hipcConfiguration));

    public T GetConstant<T>(string key, IReadOnlyDictionary<string, object> hipcConfiguration, IReadOnlyDictionary<string, object> selections)
        => constantsModelService.GetConstant<T>(key, PropertyBaseConverter.ToHearingDeviceConfiguration(hipcConfiguration), selections.ToSelectionGateArray());

    /// <summary>
    /// The variability service receives the converted configuration and the variant name, and the
    /// overload below also passes a program template.
    /// </summary>
    public string GetVariant(IReadOnlyDictionary<string, object> hipcConfiguration, string variant)
        => variabilityModelService.GetVariant(PropertyBaseConverter.ToHearingDeviceConfiguration(hipcConfiguration), variant);

    public string GetVariant(IReadOnlyDictionary<string, object> hipcConfiguration, string programTemplate, string variant)
        => variabilityModelService.GetVariant(PropertyBaseConverter.ToHearingDeviceConfiguration(hipcConfiguration), programTemplate, variant);

    /// <summary>
    /// The remaining methods forward HIID properties straight to the hardware abstraction model,
    /// like the effects methods above.
    /// </summary>
    public XElement GetDefaultProductionEffectsConfiguration(IReadOnlyDictionary<string, object> hiidProperties)
        => configurationModel.GetDefaultProductionEffectsConfiguration(hiidProperties);

    public XElement[] GetHwTransformationWorkers(IReadOnlyDictionary<string, object> hiidProperties)
        => configurationModel.GetHwTransformationWorkers(hiidProperties);

    public XElement[] GetProdRegsWorkers(IReadOnlyDictionary<string, object> hiidProperties)
        => configurationModel.GetProdRegsWorkers(hiidProperties);

    public byte[] GetProdRegsFunctionsLibrary(IReadOnlyDictionary<string, object> hiidProperties)
        => configurationModel.GetProdRegsFunctionsLibrary(hiidProperties);
}
