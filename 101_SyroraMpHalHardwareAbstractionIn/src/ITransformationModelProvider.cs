/*
 * Serves effects, production register and hardware transformation models as XML for a
 * hiidProperties dictionary, and answers queries on a separate hipcConfiguration dictionary. The
 * conversion methods link the two forms: one property name and value becomes a single string, or a
 * whole configuration becomes HiidData. Constant lookups come in pairs. The Try form reports
 * success through its bool and an out value, while the Get form returns the value directly. Each
 * form has an overload that takes a second dictionary of selections.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using Syrora.MpHal.HardwareAbstractionInterfaces.DataTypes;
using Syrora.MpHal.HearingInstrumentContracts;

namespace Syrora.MpHal.HardwareAbstractionInterfaces
{
    public interface ITransformationModelProvider
    {
        XElement GetEffectsInterface(IReadOnlyDictionary<string, object> hiidProperties);

        XElement GetEffectsTransformations(IReadOnlyDictionary<string, object> hiidProperties);

        XElement[] GetEffectsDataFlows(IReadOnlyDictionary<string, object> hiidProperties);

        XElement[] GetEffectsWorkers(IReadOnlyDictionary<string, object> hiidProperties);

        XElement GetProdRegsMap(IReadOnlyDictionary<string, object> hiidProperties);

        ProdRegsTransformationsPackage GetProdRegsTransformationsPackage(IReadOnlyDictionary<string, object> hiidProperties);

        HwTransformationsPackage GetHwTransformationsPackage(IReadOnlyDictionary<string, object> hiidProperties);

        XElement GetFdsmEffectsMappings(IReadOnlyDictionary<string, object> hiidProperties);

        string[] GetSimulationEffects(IReadOnlyDictionary<string, object> hiidProperties);
        
        string ConvertHiidPropertyToHipcEntity(string parameterName, object value);

        HiidData ConvertHipcConfigurationToHiid(IReadOnlyDictionary<string, object> hipcConfiguration);

        /// <summary>
        /// Same conversion with an explicit System.Version, written out in full because this file
        /// does not import the System namespace.
        /// </summary>
        HiidData ConvertHipcConfigurationToHiid(IReadOnlyDictionary<string, object> hipcConfiguration, System.Version version);

        string[] GetAvailableVents(IReadOnlyDictionary<string, object> hipcConfiguration);

        bool TryGetConstant<T>(string key, IReadOnlyDictionary<string, object> hipcConfiguration, out T constant);
        
        bool TryGetConstant<T>(string key, IReadOnlyDictionary<string, object> hipcConfiguration, IReadOnlyDictionary<string, object> selectionGates, out T constant);

        T GetSelectionFrame<T>(string key, IReadOnlyDictionary<string, object> hipcConfiguration);

        T GetConstant<T>(string key, IReadOnlyDictionary<string, object> hipcConfiguration);
        
        T GetConstant<T>(string key, IReadOnlyDictionary<string, object> hipcConfiguration, IReadOnlyDictionary<string, object> selections);

        string GetVariant(IReadOnlyDictionary<string, object> hipcConfiguration, string variant);
        /// <summary>
        /// This overload also takes a program template name.
        /// </summary>
        string GetVariant(IReadOnlyDictionary<string, object> hipcConfiguration, string programTemplate, string variant);

        XElement GetDefaultProductionEffectsConfiguration(IReadOnlyDictionary<string, object> hiidProperties);

        XElement[] GetHwTransformationWorkers(IReadOnlyDictionary<string, object> hiidProperties);

        XElement[] GetProdRegsWorkers(IReadOnlyDictionary<string, object> hiidProperties);

        /// <summary>
        /// The only member that returns raw bytes rather than XML or strings.
        /// </summary>
        byte[] GetProdRegsFunctionsLibrary(IReadOnlyDictionary<string, object> hiidProperties);
    }
}
