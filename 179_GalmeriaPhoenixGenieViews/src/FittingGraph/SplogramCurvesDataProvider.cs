/*
 * Chooses which UI curve factories the splogram graph of one side shows, based on the graph
 * configuration. The choice is made once, on the first read of UiCurvesFactories, and then cached,
 * so configuration changes made after that point do not alter the set. The HTL internal curves are
 * always present. Tinnitus, normal HTL, simulated speech and its target, aided and unaided
 * spectra, MPO and its target, and the two frequency-lowering spectra are each added only when
 * their flags or listed audiological curves call for them.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Galmeria.Phoenix.BusinessLogic.ClientManager;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.ResponseManager;
using Galmeria.Phoenix.CommonUI.Support.Tinnitus;
using Galmeria.Phoenix.GenieViews.Preferences;

namespace Galmeria.Phoenix.GenieViews.FittingGraph
{
    public class SplogramCurvesDataProvider : FrequencyCurvesDataProvider
    {
        private Collection<UiCurvesFactory> uiCurvesFactories;
        private readonly ITinnitusSupport tinnitusSupport;
        private readonly IClinicalDataManager clientDataManager;
        private readonly IAudiogramGraphConfig audiogramGraphConfig;
        private readonly Rationale rationale;

        /// <summary>
        /// Speech signal types for which simulated speech curves and speech targets can be shown;
        /// any other configured signal type suppresses both.
        /// </summary>
        private readonly IList<SignalType> speechSignalTypes = new List<SignalType>
                        {
                            SignalType.NormalSpeech,
                            SignalType.LoudSpeech,
                            SignalType.OwnVoice,
                            SignalType.SSound,
                            SignalType.SHSound,
                        };

        public SplogramCurvesDataProvider(
            IHighlightedAreaCurveCache selectedRangeCache,
            IResponseManager responseManager,
            ITinnitusSupport tinnitusSupport,
            IClinicalDataManager clientDataManager,
            IEnumerable<ResponseTypeNode> supportedResponses,
            GraphConfiguration configuration,
            IAudiogramGraphConfig audiogramGraphConfig,
            StrictSide side,
            string fittingSessionId,
            Rationale rationale,
            string locale,
            Func<string, string> labelKeyDecorator = null)
            : base(selectedRangeCache, responseManager, supportedResponses, configuration, side, fittingSessionId, locale, labelKeyDecorator)
        {
            this.rationale = rationale;
            this.tinnitusSupport = tinnitusSupport;
            this.clientDataManager = clientDataManager;
            this.audiogramGraphConfig = audiogramGraphConfig;
        }

        protected override IEnumerable<UiCurvesFactory> UiCurvesFactories
        {
            get
            {
                // Once built, even an empty collection is kept, because the check is for null
                // only.
                if (uiCurvesFactories == null)
                {
                    uiCurvesFactories = new Collection<UiCurvesFactory>();
                    // Each pair holds a condition, evaluated right here when the list is built,
                    // and the action that adds a factory. The order of the list is the order of
                    // the resulting factories.
                    var actions = new List<KeyValuePair<bool, Action>>
                    {
                        new KeyValuePair<bool, Action>(Configuration.ShowTinnitus,
                            () => uiCurvesFactories.Add(new TinnitusCurveFactory(tinnitusSupport, Configuration, FittingSessionId, Locale))),
                        new KeyValuePair<bool, Action>(Configuration.SplogramConfiguration.ShowHtlNormal, 
                            () => uiCurvesFactories.Add(new HtlNormalCurvesFactory(Configuration, Locale, LabelKeyDecorator))),
                        new KeyValuePair<bool, Action>(true, () => uiCurvesFactories.Add(
                            new HtlInternalCurvesFactory(clientDataManager, Configuration, audiogramGraphConfig, Side, Locale, FittingSessionId, LabelKeyDecorator))),
                    };
                    actions.Add(new KeyValuePair<bool, Action>(Configuration.SplogramConfiguration.ShowSpeechSignal && speechSignalTypes.Contains(Configuration.SignalType),
                                                    () => uiCurvesFactories.Add(new SpeechSimulatedCurvesFactory(Configuration, Locale, LabelKeyDecorator))));
                    // For example, with ShowSpeechSignal set, SignalType.LoudSpeech and ShowTarget
                    // false, the simulated speech factory is added but the speech target factory
                    // is not.
                    actions.Add(new KeyValuePair<bool, Action>(Configuration.SplogramConfiguration.ShowSpeechSignal && speechSignalTypes.Contains(Configuration.SignalType) && Configuration.ShowTarget, 
                                                    () => uiCurvesFactories.Add(new SpeechTargetCurvesFactory(Configuration, rationale, Locale, LabelKeyDecorator))));
                    actions.Add(new KeyValuePair<bool, Action>(IsAudiologicalCurveRepresented(AudiologicalCurve.AidedSpectrum), 
                                                    () => uiCurvesFactories.Add(new AidedSpectrumCurvesFactory(Configuration, Locale))));
                    actions.Add(new KeyValuePair<bool, Action>(IsAudiologicalCurveRepresented(AudiologicalCurve.UnaidedSpectrum), 
                                                    () => uiCurvesFactories.Add(new UnaidedSpectrumCurvesFactory(Configuration, Locale))));
                    actions.Add(new KeyValuePair<bool, Action>(IsAudiologicalCurveRepresented(AudiologicalCurve.MPO), 
                                                    () => uiCurvesFactories.Add(new MpoSimulatedCurvesFactory(Configuration, Locale, LabelKeyDecorator))));
                    // The MPO target depends on MPO being listed among the audiological curves as
                    // well as on ShowTarget.
                    actions.Add(new KeyValuePair<bool, Action>(IsAudiologicalCurveRepresented(AudiologicalCurve.MPO) && Configuration.ShowTarget,
                                                    () => uiCurvesFactories.Add(new MpoTargetCurvesFactory(Configuration, rationale, Locale, LabelKeyDecorator))));
                    actions.Add(new KeyValuePair<bool, Action>(IsAudiologicalCurveRepresented(AudiologicalCurve.AidedSpectrumFrequencyLoweringOn), 
                                                    () => uiCurvesFactories.Add(new AidedSpectrumFrequencyLoweringOnCurvesFactory(Configuration, Locale))));
                    actions.Add(new KeyValuePair<bool, Action>(IsAudiologicalCurveRepresented(AudiologicalCurve.AidedSpectrumFrequencyLoweringOff), 
                                                    () => uiCurvesFactories.Add(new AidedSpectrumFrequencyLoweringOffCurvesFactory(Configuration, Locale))));

                    // Only actions whose condition is true are run, in list order. Clearing the
                    // list afterwards drops the closures, while the filled collection stays cached
                    // in the field.
                    actions.Where(pair => pair.Key).ForEach(pair => pair.Value());
                    actions.Clear();
                }

                return uiCurvesFactories;
            }
        }

        private bool IsAudiologicalCurveRepresented(AudiologicalCurve audCurve)
        {
            // A null curve list counts as not represented, so none of the spectrum or MPO
            // factories are added.
            var curves = Configuration.AudiologicalCurves;
            return curves != null && curves.Any(curve => curve == audCurve);
        }
    }
}
