using System;
using System.Collections.Generic;
using System.Linq;

using Galmeria.Phoenix;
using Galmeria.Phoenix.ApplicationService.LoggingService;
// using Galmeria.Phoenix.BusinessLogic.TrimmerEngineInterface;

using Syrora.MpConfig;

namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine.Config.PossibleValuesSelectors;

/// <summary>
/// This base class picks the noise-suppression values. A new FVM variation switches on the
/// PTM-driven logic; without it, the old FVM variation is used; with neither, the legacy sets are
/// used.
/// </summary>
internal class NoiseSuppressionValuesSelectorBase : IPossibleStringValuesSelector
{
    protected readonly string OldFvmVariationName;
    protected readonly string OldPtmVariationName;
    protected readonly string FvmVariationName;
    protected readonly string PtmVariationName;
    protected readonly Lazy<IQueryVariabilityModel> VariabilityModel;

    protected NoiseSuppressionValuesSelectorBase(Lazy<IQueryVariabilityModel> variabilityModel, ILogging logging, string name, string oldFvmVariation, string oldPtmVariation, string fvmVariation, string ptmVariation)
    {
        Logging = logging;
        Name = name;
        VariabilityModel = variabilityModel;
        OldFvmVariationName = oldFvmVariation;
        OldPtmVariationName = oldPtmVariation;
        FvmVariationName = fvmVariation;
        PtmVariationName = ptmVariation;
    }

    /// <summary>
    /// Selectors with only the new FVM/PTM variations (no old variations).
    /// </summary>
    protected NoiseSuppressionValuesSelectorBase(Lazy<IQueryVariabilityModel> queryVariabilityModel, ILogging logging, string name, string vmSchemaVar, string ptmSchemaVar)
        : this(queryVariabilityModel, logging, name, null, null, vmSchemaVar, ptmSchemaVar)
    {
    }

    /// <summary>
    /// These hooks let subclasses rename values between old PTM, old FVM and product names. By
    /// default they pass values through unchanged.
    /// </summary>
    protected virtual Func<string, string> OldPtmToOldFvm => value => value;

    protected virtual Func<string, string> OldFvmToProdReg => value => value;

    protected virtual Func<string, string> PtmToProdReg => value => value;

    public string Name { get; }

    private const string ExtensionSet = "ExtendSetsWith";

    protected ILogging Logging { get; set; }

    public IStringTrimmerPossibleValues GetValues(StringTrimmerConfig config, PossibleValuesSelectorArguments arguments)
    {
        // This method calculate the values of the possible values set based on the values of the input variations used.
        // PROD takes precedence over FULL. If the hearing aid does not have the requested variation, the value of the old variation defined by UPC for NoiseReductionTransition and NoiseReduction shall be used
        HearingDeviceConfiguration hiConfiguration = arguments.Instrument.ToHearingDeviceConfiguration();
        // A variation name that is null or empty skips the query entirely, which treats that
        // variation as absent.
        var oldFvmVariations = !string.IsNullOrEmpty(OldFvmVariationName) 
                               ? VariabilityModel.Value.GetVariants(hiConfiguration, OldFvmVariationName) : null;
        var fvmVariations = !string.IsNullOrEmpty(FvmVariationName) 
                            ? VariabilityModel.Value.GetVariants(hiConfiguration, FvmVariationName) : null;

        // Variation part does not exist --> return old legacy values
        if (oldFvmVariations is null && fvmVariations is null)
            return GetLegacyValues(config);

        // If the new variation is not distributed yet use the old logic
        if (fvmVariations is null)
            return GetOldValues(config, arguments, oldFvmVariations);

        // New variation is distributed. Use new logic.
        return GetNewValues(config, arguments);
    }

    private IStringTrimmerPossibleValues GetNewValues(StringTrimmerConfig config, PossibleValuesSelectorArguments arguments)
    {
        // The offered values are exactly the PTM variants allowed for the changed program's
        // template, after mapping. The config's own sets are ignored here, apart from the
        // extension set.
        var variants = VariabilityModel.Value.GetVariants(arguments.Instrument.ToHearingDeviceConfiguration(), arguments.ProgramTemplateOfChangedProgram, PtmVariationName);
        var values = (variants ?? Array.Empty<string>()).Select(ptm => PtmToProdReg(ValueFromVariant(ptm)));

        //load an extension set if present
        var extensionValues = GetValuesSet(config, ExtensionSet);
        if (extensionValues is not null)
        {
            // Distinct runs only when an extension set is merged, so duplicates coming from PTM
            // mapping alone are kept.
            values = values.Concat(extensionValues).Distinct();
        }

        return new StringTrimmerPossibleValues
        {
            PossibleValues = values.ToArray()
        };
    }

    private IStringTrimmerPossibleValues GetOldValues(StringTrimmerConfig config, PossibleValuesSelectorArguments arguments, string[] oldFvms)
    {
        // Find the input variation which is defined by PROD or (temporarily) FULL
        var variations = !string.IsNullOrEmpty(OldPtmVariationName) 
                             ? VariabilityModel.Value.GetVariants(arguments.Instrument.ToHearingDeviceConfiguration(), arguments.ProgramTemplateOfChangedProgram, OldPtmVariationName) : null;

        // Old FVM values are reduced to those the old PTM variation also allows. With no old PTM
        // name, every old FVM value is kept.
        if (variations != null)
        {
            //Convert PTM values to corresponding FVM
            ConvertPtmsToFvms(variations);
            // The intersection keeps only the last segment of each variant, so later lookups get
            // set ids without prefixes.
            oldFvms = oldFvms.Select(ValueFromVariant).Intersect(variations).ToArray();
        }

        var values = new List<string>();
        foreach (var oldFvm in oldFvms)
        {
            // Each old FVM value names a values set. Values without a matching set are skipped
            // silently.
            var setValues = GetValuesSet(config, ValueFromVariant(oldFvm));
            if(setValues is not null)
                values.AddRange(setValues);
        }

        // If no set matched, the default set is used. If that is missing too, the result is an
        // empty array.
        if (values.Count == 0)
        {
            var setValues = GetValuesSet(config, config.DefaultStringValuesSetId);
            if (setValues is not null)
                values.AddRange(setValues);
        }

        // Duplicates are removed before the product-name mapping, so two inputs that map to the
        // same name both appear.
        return new StringTrimmerPossibleValues { PossibleValues = values.Distinct().Select(OldFvmToProdReg).ToArray() };
    }

    private IStringTrimmerPossibleValues GetLegacyValues(StringTrimmerConfig config)
    {
        // The "16_1Values" set is preferred when present. Otherwise the default set is used, which
        // may leave PossibleValues null.
        return new StringTrimmerPossibleValues { PossibleValues = GetValuesSet(config, "16_1Values") ?? GetValuesSet(config, config.DefaultStringValuesSetId) };
    }

    private string ValueFromVariant(string variant)
    {
        // Only the text after the last dot is kept. For example, "PTM.NoiseReduction.On" gives
        // "On", and a name without dots is returned unchanged.
        var temp = variant.Split('.');
        return temp.Last();
    }

    private void ConvertPtmsToFvms(string[] ptms)
    {
        for (var i = 0; i < ptms.Length; i++)
        {
            ptms[i] = OldPtmToOldFvm(ValueFromVariant(ptms[i]));
        }
    }

    private string[] GetValuesSet(StringTrimmerConfig config, string setId)
    {
        // Returns null when the id is absent. Two sets with the same id make SingleOrDefault
        // throw.
        return config.ValuesSet
                     .SingleOrDefault(set => set.Id.Equals(setId))?.Values;
    }
}
