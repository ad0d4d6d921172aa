using Syrora.MpConfig;

namespace Phoenix.FineTuning.Tests;

/// <summary>
/// The variability model the tests' fitting system has: a variation-to-variants table, the same
/// for every instrument and program template (the program reads it from the installed model).
/// </summary>
internal sealed class VariabilityModel : IQueryVariabilityModel
{
    private readonly Dictionary<string, string[]> variants;

    public VariabilityModel(Dictionary<string, string[]> variants)
    {
        this.variants = variants;
    }

    public string GetVariant(string variation) => GetVariants(variation).FirstOrDefault();

    public string GetVariant(HearingDeviceConfiguration instrument, string variation) => GetVariant(variation);

    public string GetVariant(HearingDeviceConfiguration instrument, string programTemplate, string variation) => GetVariant(variation);

    public string[] GetVariants(string variation) => variants.TryGetValue(variation, out var values) ? values : Array.Empty<string>();

    public string[] GetVariants(HearingDeviceConfiguration instrument, string variation) => GetVariants(variation);

    public string[] GetVariants(HearingDeviceConfiguration instrument, string programTemplate, string variation) => GetVariants(variation);

    public string GetVariantWithoutApplyingHipcRules(string internalInstrumentModel, Version releasePackageVersion, string variation) => GetVariant(variation);

    public string GetVariantWithoutApplyingHipcRules(string internalInstrumentModel, Version releasePackageVersion, string programTemplate, string variation) => GetVariant(variation);

    public string[] GetVariantsWithoutApplyingHipcRules(string internalInstrumentModel, Version releasePackageVersion, string variation) => GetVariants(variation);

    public string[] GetVariantsWithoutApplyingHipcRules(string internalInstrumentModel, Version releasePackageVersion, string programTemplate, string variation) => GetVariants(variation);

    public string GetProperty(HearingDeviceConfiguration instrument, string programTemplate, string variation) => GetVariant(variation);

    public string GetPropertyWithoutApplyingHipcRules(string internalInstrumentModel, Version releasePackageVersion, string programTemplate, string variation) => GetVariant(variation);

    public string[] GetUserProgramTemplates(HearingDeviceConfiguration instrument) => GetVariants("FVM.UserProgramTemplates");

    public string[] GetNonUserProgramTemplates(HearingDeviceConfiguration instrument) => GetVariants("FVM.NonUserProgramTemplates");
}
