/*
 * Computes which beamformer directionality patterns may be offered, returned as prodReg names.
 * GetValues walks the selected instruments in order and returns the first usable result from one
 * of three paths. The new mapping applies when the instrument has both the adaptation-performance
 * and omni-pattern FVM variations. The legacy fixed lists apply when the changed program's
 * template has no pattern prescription. Otherwise the old mapping intersects the instrument's FVM
 * patterns with those the template's PTM variants allow. Variant strings are cut to their last
 * dotted segment before table lookups, and an empty array is returned if no instrument yields
 * values.
 */
using Syrora.MpConfig;
using Galmeria.Phoenix.BusinessLogic.TrimmerEngine.Config;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine.Config.PossibleValuesSelectors;

[Export(typeof(IPossibleStringValuesSelector), IsSingleton = true)]
internal class BeamFormerPatternValuesSelector : IPossibleStringValuesSelector
{
    private const string FvmVariation = "FVM.SelectableDirectionalityPatterns";
    private const string PtmPrescriptionVariation = "PTM.BeamformerDirectionalityPatternPrescription";
    private const string PtmVariation = "PTM.BeamformerDirectionalityPattern";
    private readonly Lazy<IQueryVariabilityModel> queryVariabilityModel;
    /// <summary>
    /// Fixed results of the legacy path. The second list swaps AdaptiveDir for
    /// AdaptiveDirMediumPerformance and is used when the instrument offers the medium-performance
    /// FVM pattern.
    /// </summary>
    private readonly string[] LegacyValues16_1 = new string[] { "FixedPinna", "FixedFullDir", "AdaptiveDir" };
    private readonly string[] LegacyValues16_2 = new string[] { "FixedPinna", "FixedFullDir", "AdaptiveDirMediumPerformance" };

    /// <summary>
    /// Each row links an FVM pattern, the PTM pattern that enables it and the prodReg name
    /// returned. Two FVM rows share the PTM AdaptiveCardioidPinnaInSitu, so that one variant
    /// enables both. The FrontMic row has no Fvm, so it never survives the FVM intersection in
    /// GetOldValues.
    /// </summary>
    private readonly IList<BeamformerPatternMappingItem> OldValuesMappings = new List<BeamformerPatternMappingItem>
    {
        new ()
        {
            Fvm = "PinnaOmni",
            Ptm = "PinnaInSitu",
            ProdReg = "FixedPinna",
        },
        new ()
        {
            Fvm = "AdaptiveCardioidFullDirInSitu",
            Ptm = "AdaptiveCardioidFullDirectionalityInSitu",
            ProdReg = "FixedFullDir",
        },
        new ()
        {
            Fvm = "HyperCardioidInSitu",
            Ptm = "HyperCardioidInSitu",
            ProdReg = "FixedHyperCardioid",
        },
        new ()
        {
            Fvm = "EnhancedOmniInSitu",
            Ptm = "EnhancedOmniInSitu",
            ProdReg = "FixedEnhancedOmni",
        },
        new ()
        {
            Fvm = "AutomaticDirectionalityHighPerformance",
            Ptm = "AdaptiveCardioidPinnaInSitu",
            ProdReg = "AdaptiveDir",
        },
        new ()
        {
            Fvm = "AutomaticDirectionalityMediumPerformance",
            Ptm = "AdaptiveCardioidPinnaInSitu",
            ProdReg = "AdaptiveDirMediumPerformance",
        },
        new ()
        {
            Fvm = "AutomaticDirectionalityLowPerformance",
            Ptm = "AdaptiveCardioidEnhancedOmniInSitu",
            ProdReg = "AdaptiveDirLowPerformance",
        },
        new ()
        {
            Ptm = "FrontMic",
            ProdReg = "FrontMic",
        },
    };

    /// <summary>
    /// Looked up by Ptm only, and each Ptm appears once, as the Single in PtmToProdReg requires; a
    /// PTM variant with no row makes that Single throw.
    /// </summary>
    private readonly IList<BeamformerPatternMappingItem> NewValuesMappings = new List<BeamformerPatternMappingItem>
    {
        new ()
        {
            Fvm = "FixedOmni",
            Ptm = "FixedOmni",
            ProdReg = "FixedOmni",
        },
        new ()
        {
            Fvm = "AutomaticDirectionality",
            Ptm = "AdaptiveCardioidInSitu",
            ProdReg = "AdaptiveDir",
        },
        new ()
        {
            Fvm = "HyperCardioidInSitu",
            Ptm = "HyperCardioidInSitu",
            ProdReg = "FixedHyperCardioid",
        },
        new ()
        {
            Fvm = "AdaptiveCardioidFullDirInSitu",
            Ptm = "AdaptiveCardioidFullDirectionalityInSitu",
            ProdReg = "FixedFullDir",
        },
        new ()
        {
            Ptm = "FrontMic",
            ProdReg = "FrontMic",
        },
    };

    public string Name => "BeamFormerPatternValuesSelector";

    [ImportingConstructor]
    public BeamFormerPatternValuesSelector(Lazy<IQueryVariabilityModel> queryVariabilityModel)
    {
        this.queryVariabilityModel = queryVariabilityModel;
    }

    [RQM(24281, "https://rqm.example/ccm/web/projects/Defects#action=com.ibm.team.workitem.viewWorkItem&id=24281")]
    [Jira("PHOEN-43608", "https://tracker.example/browse/PHOEN-43608")]
    public IStringTrimmerPossibleValues GetValues(StringTrimmerConfig config, PossibleValuesSelectorArguments arguments)
    {
        // Instruments are tried in order; a path yielding nothing useful moves on to the next
        // instrument rather than returning.
        foreach (var instrumentSelection in arguments.InstrumentSelection.AsEnumerable())
        {
            var instrument = instrumentSelection.InstrumentKey;
            var deviceConfiguration = instrument.ToHearingDeviceConfiguration();
            var beamFormerAdaptationPerformanceVariants = queryVariabilityModel.Value.GetVariants(deviceConfiguration, "FVM.BeamformerAdaptationPerformance");
            var omniDirectionalityPatternVariants = queryVariabilityModel.Value.GetVariants(deviceConfiguration, "FVM.OmniDirectionalityPatterns");
            // A null from either FVM lookup sends the instrument to the prescription-based paths
            // instead of the new mapping.
            if (beamFormerAdaptationPerformanceVariants != null && omniDirectionalityPatternVariants != null)
            {
                var newValues = GetNewValues(instrument, arguments.ProgramTemplateOfChangedProgram);
                // && binds tighter than ||, so this accepts two or more values, or one value that
                // is not FrontMic. For example, [] and [FrontMic] are skipped, while [FixedOmni]
                // and [FrontMic, AdaptiveDir] are returned.
                if (newValues.PossibleValues.Length > 1 || newValues.PossibleValues.Length == 1 && newValues.PossibleValues[0] != "FrontMic")
                {
                    return newValues;
                }

                continue;
            }

            // A non-empty prescription variant for the changed program's template selects the old
            // mapping; without one the legacy lists are used.
            bool usePtmPrescription = !string.IsNullOrEmpty(queryVariabilityModel.Value.GetVariant(deviceConfiguration, arguments.ProgramTemplateOfChangedProgram, PtmPrescriptionVariation));
            if (!usePtmPrescription)
            {
                var legacyValues = GetLegacyValues(instrument);
                if (legacyValues.PossibleValues.Length == 0)
                {
                    continue;
                }

                return legacyValues;
            }

            var oldValues = GetOldValues(instrument, arguments.ProgramTemplateOfChangedProgram);
            if (oldValues.PossibleValues.Length != 0)
            {
                return oldValues;
            }
        }

        return new StringTrimmerPossibleValues { PossibleValues = Array.Empty<string>() };
    }

    private IStringTrimmerPossibleValues GetNewValues(HipcConfiguration instrument, string programTemplateOfChangedProgram)
    {
        // Each PTM pattern variant of the template becomes its prodReg name, e.g. a variant ending
        // in ".AdaptiveCardioidInSitu" gives "AdaptiveDir". A null variant list yields an empty
        // array.
        string[] variants = queryVariabilityModel.Value.GetVariants(instrument.ToHearingDeviceConfiguration(), programTemplateOfChangedProgram, PtmVariation);
        return new StringTrimmerPossibleValues
        {
            PossibleValues = (variants ?? Array.Empty<string>()).Select(ptmVariant => PtmToProdReg.Invoke(NewValuesMappings, ptmVariant)).ToArray()
        };
    }

    /// <summary>
    /// For example, PTM variants ending in PinnaInSitu and AdaptiveCardioidPinnaInSitu allow
    /// PinnaOmni and the High and Medium AutomaticDirectionality patterns. If the instrument's FVM
    /// list has PinnaOmni and AutomaticDirectionalityMediumPerformance, the result is FixedPinna,
    /// AdaptiveDirMediumPerformance.
    /// </summary>
    private IStringTrimmerPossibleValues GetOldValues(HipcConfiguration instrument, string programTemplateOfChangedProgram)
    {
        var deviceConfiguration = instrument.ToHearingDeviceConfiguration();
        var ptmVariation = queryVariabilityModel.Value.GetVariants(deviceConfiguration, programTemplateOfChangedProgram, PtmVariation);

        // ptms is a deferred query, so it is re-evaluated for each mapping row tested in the Where
        // below.
        var ptms = (ptmVariation ?? Array.Empty<string>()).Select(ValueFromVariant);

        var fvmList = (queryVariabilityModel.Value.GetVariants(deviceConfiguration, FvmVariation) ?? Array.Empty<string>()).Select(ValueFromVariant);
        var possibleFvms = OldValuesMappings.Where(m => ptms.Contains(m.Ptm)).Select(m => m.Fvm);

        // Intersect keeps the instrument's FVM order and drops duplicates; every survivor has
        // exactly one row, so FvmToProdReg's Single finds it.
        var usableFvmList = fvmList.Intersect(possibleFvms);

        return new StringTrimmerPossibleValues
        {
            PossibleValues = usableFvmList.Select(fvmVariant => FvmToProdReg.Invoke(OldValuesMappings, fvmVariant)).ToArray()
        };
    }

    private IStringTrimmerPossibleValues GetLegacyValues(HipcConfiguration instrument)
    {
        // Only the medium-performance FVM pattern changes the result, and a null variant list
        // counts as not containing it.
        string[] variants = queryVariabilityModel.Value.GetVariants(instrument.ToHearingDeviceConfiguration(), FvmVariation);
        return new StringTrimmerPossibleValues
        {
            PossibleValues = variants?.Contains("FVM.SelectableDirectionalityPatterns.AutomaticDirectionalityMediumPerformance") ?? false
            ? this.LegacyValues16_2
            : this.LegacyValues16_1
        };
    }

    /// <summary>
    /// Both lookup helpers cut the variant to its last segment and require exactly one matching
    /// row, so an unknown value throws.
    /// </summary>
    private Func<IList<BeamformerPatternMappingItem>, string, string> PtmToProdReg
    {
        get => (IList<BeamformerPatternMappingItem> mapping, string ptmVariant) => mapping.Single(m => m.Ptm == ValueFromVariant(ptmVariant)).ProdReg;
    }

    private Func<IList<BeamformerPatternMappingItem>, string, string> FvmToProdReg
    {
        get => (IList<BeamformerPatternMappingItem> mapping, string fvmVariant) => mapping.Single(m => m.Fvm == ValueFromVariant(fvmVariant)).ProdReg;
    }

    /// <summary>
    /// Returns the text after the last '.', or the whole string if it has none; e.g.
    /// "A.B.FixedOmni" gives "FixedOmni".
    /// </summary>
    private string ValueFromVariant(string variant) => variant.Split('.').Last();
}

/// <summary>
/// One row of a mapping table. Fvm and Ptm are last-segment pattern names, and ProdReg is the value
/// returned as a possible value.
/// </summary>
internal class BeamformerPatternMappingItem
{
    public string Fvm { get; set; }

    public string Ptm { get; set; }

    public string ProdReg { get; set; }
}
