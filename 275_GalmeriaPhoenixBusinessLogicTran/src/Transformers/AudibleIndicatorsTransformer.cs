/*
 * Moves twenty audible-indicator settings from the IndicatorGeneral unit of the source instrument
 * to the trimmer of the same name in the EndUserSettings unit of the target, with Side=* in every
 * path. GetTransferMapping builds these pairs by zipping the name list with paths built for both
 * units. Transfer and GetTransferResult walk the pairs and write each one into the inherited
 * TransferredTrimmer before calling the base logic, so that shared object always describes the
 * pair being handled. Before copying, Transfer also chooses a value translation from the two
 * instrument generations.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Galmeria.Phoenix;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.TransferSettingsEngine.Interfaces;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.TransferSettingsEngine.Transformers
{
    /// <summary>
    /// Transfers the settings of all audible indicators.
    /// </summary>
    [Export(typeof(IBetweenVariabilityTransformer), typeof(IExplicitTransformer), IsSingleton = true)]
    public class AudibleIndicatorsTransformer : BetweenVariabilitySideableTransformer, IBetweenVariabilityTransformer
    {
        /// <inheritdoc />
        public override string Name => "AudibleIndicators";
        /// <summary>
        /// The order of this list decides the pairing. Each name is expanded into a source path and
        /// a target path, and the name itself becomes the feature name for that pair, so adding an
        /// entry adds exactly one transferred trimmer.
        /// </summary>
        private readonly string[] audibleIndicatorTrimmerNames = new string[]
        {
            "AudioClipMobileBeepOnOff",
            "AudioClipLandlineBeepOnOff",
            "AudioClipVoIPBeepOnOff",
            "BatteryFinalWarningBeepOnOff",
            "BatteryPreWarningBeepOnOff",
            "ProgramChangeBeepOnOff",
            "StartupBeepOnOff",
            "ErrorModeBeepAvailable",
            "VolumeControlClickOnOff",
            "ShutdownBeepOnOff",
            "AnswerCallBeepOnOff",
            "DeclineEndCallBeepOnOff",
            "MuteToneOnOff",
            "VolumeControlLimitOnOff",
            "PreferredVolumeControlOnOff",
            "IndicatorLevel",
            "IndicatorFrequency",
            "TinnitusVolumeControlLimitOnOff",
            "TinnitusPreferredVolumeControlOnOff",
            "TinnitusVolumeControlClickOnOff"
        };

        /// <inheritdoc />
        [ImportingConstructor]
        public AudibleIndicatorsTransformer(IHearingInstrumentTrimmerHelper hearingInstrumentTrimmerHelper) :
            base(hearingInstrumentTrimmerHelper)
        {

        }

        /// <summary>
        /// Builds one path per name, e.g. unit "EndUserSettings" and name "IndicatorLevel" give
        /// "SystemPart=HearingInstrument\Side=*\Unit=EndUserSettings\Name=IndicatorLevel". There is
        /// no ProgramSlot segment, so these trimmers are addressed per instrument, not per program.
        /// </summary>
        IEnumerable<string> GetAudibleIndicatorTrimmerPaths(string unitName)
        {
            return audibleIndicatorTrimmerNames.Select(trimmerName => "SystemPart=HearingInstrument\\Side=*\\Unit=" + unitName + "\\Name=" + trimmerName);
        }

        /// <summary>
        /// Runs the base transfer once for each of the twenty pairs, all with the same side and
        /// program scope. The mapped values are fixed once before the loop, because they depend
        /// only on the generations and not on the trimmer.
        /// </summary>
        [SuppressMessage("Usage", "RS0030:Do not use banned APIs", Justification = "Overriding an existing method.")]
        public override void Transfer(SessionData sourceSessionData, SessionData targetSessionData, StrictSide side, ProgramTransferInfo programScope = null)
        {
            // Check generation of instruments
            Version sourceInstrumentGeneration = sourceSessionData.InstrumentSelection.AsEnumerable().First().GetGeneration();
            Version targetInstrumentGeneration = targetSessionData.InstrumentSelection.AsEnumerable().First().GetGeneration();
            // Only the first instrument of each selection decides the generation, so a
            // mixed-generation selection is judged by its first entry.
            SetTransferredTrimmerMappedValues(sourceInstrumentGeneration, targetInstrumentGeneration);

            foreach ((string featureName, TrimmerPathMapping trimmerPathMapping) in GetTransferMapping())
            {
                // TransferredTrimmer is inherited and persists across calls. All four fields must
                // be overwritten before TransferInternal, or the base would use the previous
                // pair's paths.
                TransferredTrimmer.OldTrimmer = trimmerPathMapping.Source;
                TransferredTrimmer.NewTrimmer = trimmerPathMapping.Target;
                TransferredTrimmer.OldFeatureName = featureName;
                TransferredTrimmer.NewFeatureName = featureName;
                TransferInternal(sourceSessionData, targetSessionData, side, programScope);
            }
        }

        /// <summary>
        /// Fills TransferredTrimmer.MappedValues from whether each generation supports audible
        /// indicators on SEUS. There are three outcomes: upgrade mapping, downgrade mapping, or an
        /// empty map.
        /// </summary>
        private void SetTransferredTrimmerMappedValues(Version sourceInstrumentGeneration, Version targetInstrumentGeneration)
        {
            bool sourceInstrumentSupportsAudibleIndicatorsOnSEUS = AudibleIndicatorsHelper.InstrumentGenerationSupportsAudibleIndicatorsOnSEUS(sourceInstrumentGeneration);
            bool targetInstrumentSupportsAudibleIndicatorsOnSEUS = AudibleIndicatorsHelper.InstrumentGenerationSupportsAudibleIndicatorsOnSEUS(targetInstrumentGeneration);

            // Upgrade case: e.g. a source value "Enable" is written to the target as
            // "enable_tonal", and "Medium" as "medium".
            if (!sourceInstrumentSupportsAudibleIndicatorsOnSEUS && targetInstrumentSupportsAudibleIndicatorsOnSEUS)
            {
                TransferredTrimmer.MappedValues = new()
                {
                    // Switch values
                    { "Enable", "enable_tonal" },
                    { "Disable", "disable_tonal" },
                    { "Low", "low" },
                    { "Medium", "medium" },
                    { "High", "high" }
                };
            }
            else if (sourceInstrumentSupportsAudibleIndicatorsOnSEUS && !targetInstrumentSupportsAudibleIndicatorsOnSEUS)
            {
                // Downgrade case: the tonal and spoken variants both collapse to one value, e.g.
                // "enable_spoken" and "enable_tonal" both become "Enable", so the spoken choice is
                // not carried over.
                TransferredTrimmer.MappedValues = new()
                {
                    // Switch values
                    { "enable_tonal", "Enable" },
                    { "enable_spoken", "Enable" },
                    { "disable_tonal", "Disable" },
                    { "disable_spoken", "Disable" },
                    { "low", "Low" },
                    { "medium", "Medium" },
                    { "high", "High" }
                };
            }
            else
            {
                // When both sides support SEUS, or neither does, values pass through unmapped.
                // Clearing is needed because the dictionary from an earlier transfer would
                // otherwise still apply to this one.
                if (TransferredTrimmer.MappedValues != null)
                {
                    TransferredTrimmer.MappedValues.Clear();
                }
                else
                {
                    TransferredTrimmer.MappedValues = new(); // Use default comparer
                }
            }
        }

        /// <inheritdoc />
        public override SingleFeatureTransferResult GetTransferResult(SessionData sourceSessionData, SessionData targetSessionData, ProgramTransferMap programTransferMap)
        {
            if (sourceSessionData is null)
            {
                throw new ArgumentNullException(nameof(sourceSessionData));
            }

            if (targetSessionData is null)
            {
                throw new ArgumentNullException(nameof(targetSessionData));
            }

            // Collects the paths of all twenty pairs into one result under this transformer's
            // Name. Unlike Transfer, it sets only paths and feature names and leaves MappedValues
            // as they are.
            var transferredTrimmmerPaths = new List<string>();

            foreach ((string featureName, TrimmerPathMapping trimmerPathMapping) in GetTransferMapping())
            {
                TransferredTrimmer.OldTrimmer = trimmerPathMapping.Source;
                TransferredTrimmer.NewTrimmer = trimmerPathMapping.Target;
                TransferredTrimmer.OldFeatureName = featureName;
                TransferredTrimmer.NewFeatureName = featureName;
                // Each base call sees only the pair just written into TransferredTrimmer, so its
                // paths are appended pair by pair in list order.
                SingleFeatureTransferResult singleFeatureTransferResult = base.GetTransferResult(sourceSessionData, targetSessionData, programTransferMap);
                transferredTrimmmerPaths.AddRange(singleFeatureTransferResult.TransferredTrimmerPaths);
            }

            return SingleFeatureTransferResult.CreateSingleFeatureTransferResult(Name, transferredTrimmmerPaths);
        }

        /// <summary>
        /// Returns tuples of name and mapping, e.g. ("MuteToneOnOff", IndicatorGeneral path →
        /// EndUserSettings path). Both path sequences and the name list come from the same array,
        /// so Zip never drops an entry.
        /// </summary>
        private IEnumerable<(string TrimmerName, TrimmerPathMapping Mapping)> GetTransferMapping()
        {
            var audibleIndicatorsEndUserSettingsPaths = GetAudibleIndicatorTrimmerPaths("EndUserSettings");
            var audibleIndicatorsIndicatorGeneralPaths = GetAudibleIndicatorTrimmerPaths("IndicatorGeneral");

            // IndicatorGeneral is zipped first, so it becomes Source and EndUserSettings becomes
            // Target; swapping the order would reverse the direction of the transfer.
            var audibleIndicatorsPaths = audibleIndicatorsIndicatorGeneralPaths
                .Zip(audibleIndicatorsEndUserSettingsPaths,
                (source, target) => new TrimmerPathMapping(source, target));

            return audibleIndicatorTrimmerNames.Zip(audibleIndicatorsPaths, (trimmerName, mapping) => (trimmerName, mapping));
        }

        /// <summary>
        /// Pairs the read path and the write path for one trimmer; both are set once in the
        /// constructor.
        /// </summary>
        private struct TrimmerPathMapping
        {
            public readonly string Source;
            public readonly string Target;

            public TrimmerPathMapping(string source, string target)
            {
                Source = source;
                Target = target;
            }
        }
    }
}
