/*
 * Supplies string possible values for noise reduction attenuation in complex environments through
 * NoiseSuppressionValuesSelectorBase. The old FVM variation is the fallback when the new FVM
 * variation is absent. No old PTM variation is given, so that fallback collects the set of every
 * old FVM variant without intersecting with the program template.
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
internal class NoiseSuppressionComplexValuesSelector(
    Lazy<IQueryVariabilityModel> queryVariabilityModel,
    [Instance(IsOptional = true)] ILogging<NoiseSuppressionComplexValuesSelector> logging = null) : NoiseSuppressionValuesSelectorBase(
    queryVariabilityModel,
    logging,
    nameof(NoiseSuppressionComplexValuesSelector),
    "FVM.NoiseReductionComplexEnvironments", 
    null,
    "FVM.NoiseReductionAttenuationInComplex", 
    "PTM.NoiseReductionAttenuationInComplex")
{
    /// <summary>
    /// Applied to the last dot segment of each PTM variant: Off becomes VeryLow, and anything else
    /// is unchanged.
    /// </summary>
    protected override Func<string, string> PtmToProdReg => value =>
                                                             {
                                                                 if (value == "Off")
                                                                     return "VeryLow";
                                                                 else
                                                                     return value;
                                                             };
}
