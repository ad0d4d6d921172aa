/*
 * Gives callers one exported transformer for audible indicators, whose implementation is chosen
 * once in the constructor from feature toggle SEF186. When the toggle is on, an
 * AudibleIndicatorsTransformer moves the settings from IndicatorGeneral to EndUserSettings. When
 * it is off, a DirectTransformer named "Beeps" is given the same twenty names, all under
 * IndicatorGeneral. The three interface methods forward unchanged to whichever was picked, so a
 * later change of the toggle has no effect on this singleton.
 */
using Galmeria.Phoenix;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.TransferSettingsEngine.Interfaces;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.Configuration.FeatureToggles;

namespace Galmeria.Phoenix.BusinessLogic.TransferSettingsEngine.Transformers
{
    /// <summary>
    /// Transfers the settings of all audible indicators.
    /// Basically a wrapper calling AudibleIndicatorsTransformer or DirectTransformer (Beeps) implementation depending on FeatureToggle.
    /// </summary>
    [Export(typeof(IExplicitTransformer), IsSingleton = true)]
    public class AudibleIndicatorsTransformerWrapper : IExplicitTransformer
    {
        /// <summary>
        /// Set only in the constructor and never replaced; every call goes to it.
        /// </summary>
        private ITransformer transformer;
        /// <summary>
        /// Read only by the constructor's toggle check.
        /// </summary>
        private IQueryFeatureTogglesConfiguration featureToggles;
        public TransformerScope Scope { get; set; }

        /// <inheritdoc />
        public string Name => "AudibleIndicatorsWrapper";

        /// <summary>
        /// The same twenty names as in AudibleIndicatorsTransformer, in the same order, but only
        /// with the IndicatorGeneral unit, so the direct path never reaches EndUserSettings.
        /// </summary>
        private readonly string[] trimmerPaths = new[]
        {
            "SystemPart=HearingInstrument\\Side=*\\Unit=IndicatorGeneral\\Name=AudioClipMobileBeepOnOff",
            "SystemPart=HearingInstrument\\Side=*\\Unit=IndicatorGeneral\\Name=AudioClipLandlineBeepOnOff",
            "SystemPart=HearingInstrument\\Side=*\\Unit=IndicatorGeneral\\Name=AudioClipVoIPBeepOnOff",
            "SystemPart=HearingInstrument\\Side=*\\Unit=IndicatorGeneral\\Name=BatteryFinalWarningBeepOnOff",
            "SystemPart=HearingInstrument\\Side=*\\Unit=IndicatorGeneral\\Name=BatteryPreWarningBeepOnOff",
            "SystemPart=HearingInstrument\\Side=*\\Unit=IndicatorGeneral\\Name=ProgramChangeBeepOnOff",
            "SystemPart=HearingInstrument\\Side=*\\Unit=IndicatorGeneral\\Name=StartupBeepOnOff",
            "SystemPart=HearingInstrument\\Side=*\\Unit=IndicatorGeneral\\Name=ErrorModeBeepAvailable",
            "SystemPart=HearingInstrument\\Side=*\\Unit=IndicatorGeneral\\Name=VolumeControlClickOnOff",
            "SystemPart=HearingInstrument\\Side=*\\Unit=IndicatorGeneral\\Name=ShutdownBeepOnOff",
            "SystemPart=HearingInstrument\\Side=*\\Unit=IndicatorGeneral\\Name=AnswerCallBeepOnOff",
            "SystemPart=HearingInstrument\\Side=*\\Unit=IndicatorGeneral\\Name=DeclineEndCallBeepOnOff",
            "SystemPart=HearingInstrument\\Side=*\\Unit=IndicatorGeneral\\Name=MuteToneOnOff",
            "SystemPart=HearingInstrument\\Side=*\\Unit=IndicatorGeneral\\Name=VolumeControlLimitOnOff",
            "SystemPart=HearingInstrument\\Side=*\\Unit=IndicatorGeneral\\Name=PreferredVolumeControlOnOff",
            "SystemPart=HearingInstrument\\Side=*\\Unit=IndicatorGeneral\\Name=IndicatorLevel",
            "SystemPart=HearingInstrument\\Side=*\\Unit=IndicatorGeneral\\Name=IndicatorFrequency",
            "SystemPart=HearingInstrument\\Side=*\\Unit=IndicatorGeneral\\Name=TinnitusVolumeControlLimitOnOff",
            "SystemPart=HearingInstrument\\Side=*\\Unit=IndicatorGeneral\\Name=TinnitusPreferredVolumeControlOnOff",
            "SystemPart=HearingInstrument\\Side=*\\Unit=IndicatorGeneral\\Name=TinnitusVolumeControlClickOnOff"
        };

        /// <inheritdoc />
        [ImportingConstructor]
        public AudibleIndicatorsTransformerWrapper(IHearingInstrumentTrimmerHelper hearingInstrumentTrimmerHelper, IQueryFeatureTogglesConfiguration featureToggles)
        {
            this.featureToggles = featureToggles;
            // The toggle is read once, here. Both branches receive the same trimmer helper, so
            // only the transfer strategy differs.
            if (this.featureToggles.IsEnabled(FeatureName.SEF186))
            {
                transformer = new AudibleIndicatorsTransformer(hearingInstrumentTrimmerHelper);
            }
            else
            {
                // The direct transformer gets its name, scope and path list through an object
                // initializer, right after construction.
                transformer = new DirectTransformer(hearingInstrumentTrimmerHelper)
                {
                    Name = "Beeps",
                    Scope = this.Scope,
                    TrimmerPaths = trimmerPaths
                };
            }
        }

        /// <inheritdoc />
        public TrimmerTransferPossibility GetTransferPossibility(SessionData sourceSessionData)
        {
            ITransformer explicitTransformer = transformer;
            return explicitTransformer.GetTransferPossibility(sourceSessionData);
        }

        /// <inheritdoc />
        public SingleFeatureTransferResult GetTransferResult(SessionData sourceSessionData, SessionData targetSessionData, ProgramTransferMap programTransferMap)
        {
            // The result comes straight from the inner transformer, so it carries that
            // transformer's name: with the toggle on it reads "AudibleIndicators", not this
            // wrapper's "AudibleIndicatorsWrapper".
            ITransformer explicitTransformer = transformer;
            return explicitTransformer.GetTransferResult(sourceSessionData, targetSessionData, programTransferMap);
        }

        /// <inheritdoc />
        public void Transfer(SessionData sourceSessionData, SessionData targetSessionData, StrictSide side, ProgramTransferInfo programScope = null)
        {
            ITransformer explicitTransformer = transformer;
            explicitTransformer.Transfer(sourceSessionData, targetSessionData, side, programScope: programScope);
        }
    }
}
