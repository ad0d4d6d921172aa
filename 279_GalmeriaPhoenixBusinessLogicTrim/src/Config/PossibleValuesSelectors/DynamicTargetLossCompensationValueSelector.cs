/*
 * Supplies string possible values for dynamic target loss compensation through
 * NoiseSuppressionValuesSelectorBase. Because no old variation names are passed, the base uses its
 * legacy value sets when the FVM variation is absent, and otherwise reads the PTM variants of the
 * changed program's template.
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
internal class DynamicTargetLossCompensationValueSelector(
    Lazy<IQueryVariabilityModel> queryVariabilityModel,
    [Instance(IsOptional = true)] ILogging<DynamicTargetLossCompensationValueSelector> logging = null) : NoiseSuppressionValuesSelectorBase(
    queryVariabilityModel,
    logging,
    nameof(DynamicTargetLossCompensationValueSelector),
    oldFvmVariation: null,
    oldPtmVariation: null,
    "FVM.DynamicTargetLossCompensation",
    "PTM.DynamicTargetLossCompensation")
{
    /// <summary>
    /// Each variant has already been cut to its last dot segment, so a variant ending in .Off is
    /// offered as Low and every other value passes through unchanged.
    /// </summary>
    protected override Func<string, string> PtmToProdReg => value =>
                                                             {
                                                                 if (value == "Off")
                                                                     return "Low";
                                                                 return value;
                                                             };
}
