/*
 * Picks the DefaultMergeCase variant a represcription uses, based on its cause, options and
 * session. Two causes are first rewritten into others. A switch then returns a subclass, or a
 * DefaultMergeCase built with fixed general and program retain lists. Some branches also depend on
 * the first selected instrument's device type or generation, or on two variability-model variants.
 * The factory is exported as a singleton and hands its one MergeCaseUtilities to every merge case
 * it creates.
 */
using System.Linq;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.ReprescribeEngine;
[Export<IMergeCaseFactory>(IsSingleton = true)]
internal class MergeCaseFactory : IMergeCaseFactory
{
    private readonly MergeCaseUtilities utilities;

    [ImportingConstructor]
    public MergeCaseFactory(MergeCaseUtilities utilities)
    {
        this.utilities = utilities;
    }

    public DefaultMergeCase Map(
        ReprescriptionCause represcriptionCause,
        ReprescriptionOptions options,
        SessionData? sessionData)
    {
        // Only the first instrument is consulted. A null session or an empty selection leaves this
        // null, so the BAHS branch cannot match.
        var hearingDeviceType = sessionData?.InstrumentSelection?.AsEnumerable().FirstOrDefault()?.InstrumentKey?.HearingDeviceType();
        // Both variants are queried on every call, even when the chosen branch does not use them.
        var personalisationScheme = this.utilities.QueryVariabilityModel.GetVariant("FSVM.PersonalizationInputTool");
        var isPediatricModeEnabled = this.utilities.QueryVariabilityModel.GetVariant("FSVM.PediatricSettings").Equals("FSVM.PediatricSettings.Available");

        // The rewrites happen before the switch and replace the cause the merge case receives.
        // AntiFeedbackRiskingGainAdjustment is handled by the AdditionalSessionInformationChanged
        // branch, and SoundPerceptionRiskingGainAdjustment by ActChange.
        if (represcriptionCause is ReprescriptionCause.AntiFeedbackRiskingGainAdjustment)
        {
            represcriptionCause = ReprescriptionCause.AdditionalSessionInformationChanged;
        }

        if (represcriptionCause is ReprescriptionCause.SoundPerceptionRiskingGainAdjustment)
        {
            represcriptionCause = ReprescriptionCause.ActChange;
        }

        switch (represcriptionCause)
        {
            case ReprescriptionCause.TinnitusListeningTestRiskingGainAdjustment:
                {
                    return new ReprescribeTinnitusOnlyMergeCase(represcriptionCause, this.utilities, options);
                }

            case ReprescriptionCause.DataChangedInPrefittingRiskingGainAdjustment:
            case ReprescriptionCause.DcipSwitchRiskingGainAdjustment:
                {
                    return new DataChangedInPrefittingMergeCase(represcriptionCause, this.utilities, options);
                }

            // For any other device type, TrackingRiskingGainAdjustment falls through to the
            // default branch.
            case ReprescriptionCause.TrackingRiskingGainAdjustment when hearingDeviceType == "HIPC.HearingDeviceType.BAHS":
                {
                    return new DefaultMergeCase(null, [RetainProgram.AntiFeedback], represcriptionCause, this.utilities, options);
                }

            case ReprescriptionCause.AdditionalSessionInformationChanged:
                {
                    if (string.Equals(personalisationScheme, "FSVM.PersonalizationInputTool.Questionnaire2"))
                    {
                        return new ReprescribePersonalisationModel2MergeCase(represcriptionCause, this.utilities, options);
                    }

                    // Instruments of a generation earlier than 5.0 retain only noise reduction
                    // attenuation. Later instruments, and the no-instrument case through ?? false,
                    // also retain adaptive directionality.
                    var retainPrograms = sessionData?.InstrumentSelection?.AsEnumerable().FirstOrDefault()?.IsGenerationEarlierThan(new System.Version("5.0")) ?? false
                        ? new[] { RetainProgram.NoiseReductionAttenuation }
                        : [RetainProgram.NoiseReductionAttenuation, RetainProgram.AdaptiveDirectionality];
                    return new DefaultMergeCase(null, retainPrograms, represcriptionCause, this.utilities, options);
                }

            case ReprescriptionCause.ActChange:
                {
                    return new ActChangeMergeCase(represcriptionCause, this.utilities, options);
                }

            // Order matters here because this guarded case is tested first. With pediatric
            // settings available, age-group changes get explicit retain lists; otherwise they fall
            // to the unguarded case below.
            case ReprescriptionCause.AgeGroupChanged when isPediatricModeEnabled:
                {
                    return new ExperienceChangeMergeCase(
                        new[] { RetainGeneral.EndUserSettings, RetainGeneral.LocalControls, RetainGeneral.Indicators },
                        new[] { RetainProgram.NoiseReductionAttenuation, RetainProgram.SpatialNoiseManagement },
                        represcriptionCause, this.utilities, options);
                }

            case ReprescriptionCause.AgeGroupChanged:
            case ReprescriptionCause.HearingExperienceChanged:
                {
                    return new ExperienceChangeMergeCase(represcriptionCause, this.utilities, options);
                }

            case ReprescriptionCause.BinauralConnectionChanged:
                return new DefaultMergeCase(
                    new[] { RetainGeneral.FeedbackLimit, RetainGeneral.Indicators },
                    null,
                    represcriptionCause, this.utilities, options);

            case ReprescriptionCause.UserProfileMigrated:
                return new DefaultMergeCase(
                    new[] { RetainGeneral.MemoryAndLearning, RetainGeneral.LocalControls, RetainGeneral.Indicators },
                    new[] { RetainProgram.AntiFeedback, RetainProgram.TransientAndWindNoiseReductionControl, RetainProgram.NoiseReductionAttenuation, RetainProgram.AdaptiveDirectionality },
                    represcriptionCause, this.utilities, options);

            // Any cause not matched above, including guarded cases whose condition fails, gets the
            // plain DefaultMergeCase.
            default:
                return new DefaultMergeCase(represcriptionCause, this.utilities, options);
        }
    }
}
