/*
 * Supplies string possible values for the beamformer and noise reduction transition through
 * NoiseSuppressionValuesSelectorBase. When the new FVM variation is absent, it falls back to the
 * sets named by the last segment of each automatic directionality transition variant, or to the
 * default set if none of those exist.
 */
using System;

using Galmeria.Phoenix;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.Composition;

using Syrora.MpConfig;

namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine.Config.PossibleValuesSelectors;

[Export(typeof(IPossibleStringValuesSelector), IsSingleton = true)]
// ReSharper disable once ClassNeverInstantiated.Local
// ReSharper disable once ClassWithVirtualMembersNeverInherited.Local
internal class NoiseSuppressionHelpLevelValueSelector(
    Lazy<IQueryVariabilityModel> queryVariabilityModel,
    [Instance(IsOptional = true)] ILogging<NoiseSuppressionHelpLevelValueSelector> logging = null) : NoiseSuppressionValuesSelectorBase(
    queryVariabilityModel,
    logging,
    nameof(NoiseSuppressionHelpLevelValueSelector),
    oldFvmVariation: "FVM.AutomaticDirectionalityTransition", // FVM-only filter variation.
    oldPtmVariation: null,
    "FVM.BeamformerAndNoiseReductionTransition", // Product Characteristic
    "PTM.BeamformerAndNoiseReductionTransition")
{
    /// <summary>
    /// Only an exact AlwaysMaxHelp is renamed, to MostHelp. The comparison is ordinal and
    /// case-sensitive, and every other value passes through.
    /// </summary>
    protected override Func<string, string> PtmToProdReg => value =>
                                                             {
                                                                 if (value == "AlwaysMaxHelp")
                                                                     return "MostHelp";
                                                                 else
                                                                     return value;
                                                             };
}
