/*
 * Exposes the feedback-limit source as a read-only string trimmer and applies source changes that
 * arrive from outside. GetTrimmer reads the current source through FeedbackHelper. It disables the
 * Measured choice unless the source already is Measured or this side's temporary
 * FeedbackLimitHIData holds original measured limit values. Execute validates the requested source
 * name and switches the source through FeedbackHelper. Only when the source really changed does it
 * recalculate the feedback limit with the injected gain legalizer and write it back.
 */
using System;
using System.Linq;
using Syrora.MpConfig;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic.Legalizer;
using Galmeria.Phoenix.BusinessLogic.TrimmerEngine.Transformation.Helpers;
using Galmeria.Phoenix.Composition;
using static System.FormattableString;

namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine.Transformation
{
    /// <summary>
    /// Trimmer is responsible for adjusting the Source of the FeedbackLimit.
    /// </summary>
    [Export(typeof(ITrimmerTransformation), IsSingleton = true)]
    internal class FeedbackLimitSourceTransformation : MatrixTrimmerTransformationBase, ITrimmerTransformation, ILoggable
    {
        /// <summary>
        /// Used only by Execute, to recompute the feedback limit after a source switch.
        /// </summary>
        private readonly IGainLegalizer gainLegalizer;

        [ImportingConstructor]
        public FeedbackLimitSourceTransformation(IGainLegalizer gainLegalizer, IQueryVariabilityModel fvmModel, Lazy<ILegalizerEngine> legalizer, [Instance(IsOptional = true)] ILogging<FeedbackLimitSourceTransformation> logging = null)
            : base(fvmModel, legalizer)
        {
            this.Logging = logging;
            this.gainLegalizer = gainLegalizer;
        }

        public ILogging Logging { get; private set; }

        public string Name => nameof(FeedbackLimitSourceTransformation);

        public TrimmerTransformationType TransformationType => TrimmerTransformationType.ProdRegsBased;

        /// <summary>
        /// It retrieves the current trimmer state, including the current source value and a list of disabled values for UI based on feedback measured source availability.
        /// </summary>
        public TrimmerState GetTrimmer(TrimmerGetArguments arguments)
        {
            // The enum member's name becomes the trimmer's current string value.
            var trimmerState = arguments.CreateDefaultStringTrimmer(FeedbackHelper.GetFeedbackSource(arguments).ToString());


            // Measured is selectable when it is already the current source or when measured data
            // exists; otherwise it is the single disabled value.
            string[] ConstructDisabledList()
            {
                bool measuredList = false;
                if (FeedbackHelper.GetFeedbackSource(arguments) == FeedbackConstants.Source.Measured)
                {
                    measuredList = true;
                }
                else
                {
                    // The HI data object is read only after checking that it exists for this side.
                    if (FeedbackHelper.HasGenericDataObject<FeedbackLimitHIData>(arguments.TrimmerDefinition.TemporaryData, arguments.TrimmerDefinition.Side.Value))
                    {
                        var feedbackLimitHIData = FeedbackHelper.GetGenericDataObject<FeedbackLimitHIData>(arguments.TrimmerDefinition.TemporaryData, arguments.TrimmerDefinition.Side.Value);
                        // A null spectrum and a spectrum with no values both count as no
                        // measurement.
                        if (feedbackLimitHIData.MeasuredLimitOriginal != null && feedbackLimitHIData.MeasuredLimitOriginal.Values.Any())
                        {
                            measuredList = true;
                        }
                    }
                }

                if (measuredList)
                {
                    // An empty array leaves every value enabled.
                    return Array.Empty<string>();
                }

                return new[] { FeedbackConstants.Source.Measured.ToString() };
            }

            trimmerState.TrimmerValue.DisabledValues = ConstructDisabledList();

            // Read-only is set whatever the source, so the UI cannot change it even though Execute
            // accepts changes.
            trimmerState.TrimmerValue.IsReadOnly = true;

            return trimmerState;
        }

        /// <summary>
        /// The method processes the trimming change action by validating the source value and updating relevant data structures.
        /// If the source was changed, it recalculates and updates the feedback limit accordingly.
        /// </summary>
        public bool Execute(TrimmerChangeArguments arguments)
        {
            TrimmerAction trimmerAction = arguments.TrimmerChangeAction;
            // Enum.Parse throws ArgumentException for unknown names, but it also accepts numeric
            // text such as "1".
            FeedbackConstants.Source chosenSource = (FeedbackConstants.Source)Enum.Parse(typeof(FeedbackConstants.Source), trimmerAction.Value);
            // Comparing with the exact member names rejects text that Parse accepted but that is
            // no literal name, such as "1".
            if (!Enum.GetNames(typeof(FeedbackConstants.Source)).Contains(trimmerAction.Value))
            {
                throw new ArgumentException("Value is not in possible values collection.");
            }
            
            // This warning is written on every validated call, even when the source ends up
            // unchanged.
            this.Log().Warn("Feedback source should not be modified externally; however changed to: " + chosenSource.ToString());

            // The returned flag tells whether the stored source actually differed from the chosen
            // one.
            var wasSourceChanged = FeedbackHelper.ChangeFeedbackSource(chosenSource, arguments);

            if (wasSourceChanged)
            {
                // The limit is recalculated only on a real change, and the same flag is returned
                // as the trimming-changed result.
                FeedbackHelper.SetFeedbackLimit(FeedbackHelper.CalculateFeedbackLimit(gainLegalizer, arguments), arguments);
            }           

            return wasSourceChanged;
        }
    }
}
