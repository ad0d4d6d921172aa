/*
 * Transfers the dynamic amplification control (DECS) settings between sessions. It is exported as
 * a singleton under both its own interface and IExplicitTransformer. Nothing moves unless both
 * sessions resolve the same compression concept variant from the variability model. A session
 * stores the setting either as the per-side GainRelaxSideable trimmer or as the whole-system
 * GainRelax and CompressionRelax pair, and Transfer copies whichever form both sessions share.
 * When the two sessions hold different forms, Transfer either skips or throws.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Syrora.MpConfig;
using Galmeria.Phoenix.BusinessLogic.ProgramEngine;
using Galmeria.Phoenix.BusinessLogic.TransferSettingsEngine.Interfaces;
using Galmeria.Phoenix.BusinessLogic.TransferSettingsEngine.Interfaces.Transformers;
using Galmeria.Phoenix.BusinessLogic.TrimmerEngine;
using Galmeria.Phoenix.Composition;
// using Galmeria.Phoenix.Core;

namespace Galmeria.Phoenix.BusinessLogic.TransferSettingsEngine.Transformers
{
    [Export(typeof(IDynamicAmplificationControlTransformer), typeof(IExplicitTransformer), IsSingleton = true)]
    internal class DynamicAmplificationControlTransformer : IDynamicAmplificationControlTransformer
    {
        private readonly IHearingInstrumentTrimmerHelper hearingInstrumentTrimmerHelper;
        private readonly IQueryVariabilityModel queryVariabilityModel;

        /// <summary>
        /// The Side=* segment marks the per-side form; the other two queries live under WholeSystem
        /// and carry no side.
        /// </summary>
        private const string GainRelaxSideableTrimmerQuery = "SystemPart=HearingInstrument\\Side=*\\ProgramSlot={0}\\Unit=DECS\\Name=GainRelaxSideable";
        private const string GainRelaxTrimmerQuery = "SystemPart=WholeSystem\\ProgramSlot={0}\\Unit=DECS\\Name=GainRelax";
        private const string CompressionRelaxTrimmerQuery = "SystemPart=WholeSystem\\ProgramSlot={0}\\Unit=DECS\\Name=CompressionRelax";

        /// <summary>
        /// Ranks the sideable trimmer values so the lower setting can be chosen when left and right
        /// differ; a value missing from this table makes the lookup in Transfer throw
        /// KeyNotFoundException.
        /// </summary>
        private readonly Dictionary<string, int> possibleTrimmerValues = new Dictionary<string, int>
        {
            { "Off", 0 },
            { "Minimum", 1 },
            { "Medium", 2 },
            { "Maximum", 3 },
        };

        /// <inheritdoc />
        public TransformerScope Scope { get; set; }
        public string Name => "DynamicAmplificationControl";

        [ImportingConstructor]
        public DynamicAmplificationControlTransformer(IHearingInstrumentTrimmerHelper hearingInstrumentTrimmerHelper, IQueryVariabilityModel queryVariabilityModel)
        {
            this.hearingInstrumentTrimmerHelper = hearingInstrumentTrimmerHelper;
            this.queryVariabilityModel = queryVariabilityModel;
        }

        /// <inheritdoc />
        public TrimmerTransferPossibility GetTransferPossibility(SessionData sourceSessionData)
        {
            if (sourceSessionData == null)
            {
                throw new ArgumentNullException(nameof(sourceSessionData));
            }

            // A null program id is used here, and the sideable form takes precedence.
            // CompressionRelax is never checked, so the possibility for the whole-system form
            // rests on GainRelax alone.
            if (IsTrimmerAvailable(sourceSessionData, GainRelaxSideableTrimmerQuery, null))
            {
                return hearingInstrumentTrimmerHelper.GetTrimmerTransferPossibility(sourceSessionData, new[] { GainRelaxSideableTrimmerQuery });
            }
            else
            {
                return hearingInstrumentTrimmerHelper.GetTrimmerTransferPossibility(sourceSessionData, new[] { GainRelaxTrimmerQuery });
            }
        }

        /// <inheritdoc />
        public SingleFeatureTransferResult GetTransferResult(SessionData sourceSessionData, SessionData targetSessionData, ProgramTransferMap programTransferMap)
        {
            if (sourceSessionData == null)
            {
                throw new ArgumentNullException(nameof(sourceSessionData));
            }

            if (targetSessionData == null)
            {
                throw new ArgumentNullException(nameof(targetSessionData));
            }

            // The helper receives all three queries and filters them itself, so both storage forms
            // are covered in a single call. The null-forgiving operators have no runtime effect.
            var trimmerPaths = IsTransferAllowed(sourceSessionData!, targetSessionData!)
                ? hearingInstrumentTrimmerHelper.GetTransferredTrimmerPaths(sourceSessionData!, targetSessionData!, programTransferMap, new[] { GainRelaxSideableTrimmerQuery, GainRelaxTrimmerQuery, CompressionRelaxTrimmerQuery })
                : Array.Empty<string>();

            return SingleFeatureTransferResult.CreateSingleFeatureTransferResult(
                Name,
                trimmerPaths);
        }

        /// <inheritdoc />
        public void Transfer(SessionData sourceSessionData, SessionData targetSessionData, StrictSide side, ProgramTransferInfo programScope = null)
        {
            if (sourceSessionData == null)
            {
                throw new ArgumentNullException(nameof(sourceSessionData));
            }

            if (targetSessionData == null)
            {
                throw new ArgumentNullException(nameof(targetSessionData));
            }

            // Missing or differing compression variants end the transfer silently, with no
            // exception.
            if (!IsTransferAllowed(sourceSessionData!, targetSessionData!))
            {
                return;
            }

            var isSourceSide = IsTrimmerAvailable(sourceSessionData, GainRelaxSideableTrimmerQuery, programScope?.SourceProgram);
            var isTargetSide = IsTrimmerAvailable(targetSessionData, GainRelaxSideableTrimmerQuery, programScope?.TargetProgram);

            // The two sessions disagree on the sideable form. If the session without it also lacks
            // GainRelax, the call returns silently. If it has GainRelax, the forms are
            // incompatible and the call throws. Example: source has GainRelaxSideable and target
            // has GainRelax, so the call throws.
            if (isSourceSide != isTargetSide)
            {
                var isGainRelaxNotSide = isSourceSide ? IsTrimmerAvailable(targetSessionData, GainRelaxTrimmerQuery, programScope?.TargetProgram) : IsTrimmerAvailable(sourceSessionData, GainRelaxTrimmerQuery, programScope?.SourceProgram);
                if (!isGainRelaxNotSide)
                {
                    return;
                }
                else
                {
                    throw new InvalidOperationException("Cannot transfer settings if one of the sessions has GainRelaxSideable trimmer and the other has GainRelax trimmer");
                }
            }

            if (isSourceSide)
            {
                var sourceValue = new Sideable<string>
                {
                    Left = hearingInstrumentTrimmerHelper.GetTrimmerValue(sourceSessionData, GainRelaxSideableTrimmerQuery, StrictSide.Left, programScope?.SourceProgram),
                    Right = hearingInstrumentTrimmerHelper.GetTrimmerValue(sourceSessionData, GainRelaxSideableTrimmerQuery, StrictSide.Right, programScope?.SourceProgram),
                };
                string value;
                // When the sides differ, the lower-ranked value wins regardless of the requested
                // side. Example: Left "Maximum" (3) and Right "Minimum" (1) give "Minimum" for
                // either side. When they are equal, the requested side's value is read again.
                if (sourceValue.Left != sourceValue.Right)
                {
                    value = sourceValue.AsEnumerable().OrderBy(value => possibleTrimmerValues[value]).FirstOrDefault();
                }
                else
                {
                    value = hearingInstrumentTrimmerHelper.GetTrimmerValue(sourceSessionData, GainRelaxSideableTrimmerQuery, side, programScope?.SourceProgram);
                }

                hearingInstrumentTrimmerHelper.SetValueByTrimmer(targetSessionData, value, GainRelaxSideableTrimmerQuery, side, programScope?.TargetProgram);
            }
            else
            {
                // Whole-system values are read and written with a null side, so the side argument
                // has no effect. Calling Transfer once per side writes the same two values twice.
                hearingInstrumentTrimmerHelper.SetValueByTrimmer(
                    targetSessionData,
                    hearingInstrumentTrimmerHelper.GetTrimmerValue(sourceSessionData, GainRelaxTrimmerQuery, null, programScope?.SourceProgram),
                    GainRelaxTrimmerQuery,
                    null,
                    programScope?.TargetProgram
                );

                hearingInstrumentTrimmerHelper.SetValueByTrimmer(
                    targetSessionData,
                    hearingInstrumentTrimmerHelper.GetTrimmerValue(sourceSessionData, CompressionRelaxTrimmerQuery, null, programScope?.SourceProgram),
                    CompressionRelaxTrimmerQuery,
                    null,
                    programScope?.TargetProgram);
            }
        }

        /// <summary>
        /// Returns true only when both sessions yield a non-null variant and the two strings are
        /// equal.
        /// </summary>
        private bool IsTransferAllowed(SessionData sourceSessionData, SessionData targetSessionData)
        {
            if (TryGetCompressionConceptVariant(sourceSessionData, out var sourceCompressionVariant) && TryGetCompressionConceptVariant(targetSessionData, out var targetCompressionVariant))
            {
                if (sourceCompressionVariant != targetCompressionVariant)
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
            return true;
        }


        private bool TryGetCompressionConceptVariant(SessionData sessionData, out string variant)
        {
            // The instrument key comes from the left instrument if present, otherwise from the
            // right.
            var config = sessionData.InstrumentSelection?.Left?.InstrumentKey ?? sessionData.InstrumentSelection?.Right?.InstrumentKey;
            variant = queryVariabilityModel.GetVariant(config.ToHearingDeviceConfiguration(), "FVM.CompressionConcept");

            return variant != null;
        }

        private bool IsTrimmerAvailable(SessionData sessionData, string trimmerPath, ProgramId? programId)
        {
            var trimmer = hearingInstrumentTrimmerHelper.GetTrimmer(sessionData, trimmerPath, StrictSide.Left, programId) ??
                hearingInstrumentTrimmerHelper.GetTrimmer(sessionData, trimmerPath, StrictSide.Right, programId);

            // A trimmer counts as available only if the left instrument, or failing that the
            // right, returns it with a non-empty value. An existing trimmer with an empty value
            // counts as absent.
            return !string.IsNullOrEmpty(trimmer?.Value);
        }
    }
}
