/*
 * Supplies string possible values for noise reduction attenuation in simple environments through
 * NoiseSuppressionValuesSelectorBase. It is set up like the complex-environment selector but with
 * the simple-environment variation names, so the same new, old and legacy paths apply.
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
internal class NoiseSuppressionSimpleValuesSelector(
    Lazy<IQueryVariabilityModel> queryVariabilityModel,
    [Instance(IsOptional = true)] ILogging<NoiseSuppressionSimpleValuesSelector> logging = null) : NoiseSuppressionValuesSelectorBase(
    queryVariabilityModel,
    logging,
    nameof(NoiseSuppressionSimpleValuesSelector),
    "FVM.NoiseReductionSimpleEnvironments",
    null, 
    "FVM.NoiseReductionAttenuationInSimple", 
    "PTM.NoiseReductionAttenuationInSimple")
{
    /// <summary>
    /// Off maps to Low here, whereas the complex-environment selector maps it to VeryLow. Other
    /// values pass unchanged, and values from the old FVM path never go through this mapping.
    /// </summary>
    protected override Func<string, string> PtmToProdReg => value =>
                                                             {
                                                                 if (value == "Off")
                                                                     return "Low";
                                                                 return value;
                                                             };
}
