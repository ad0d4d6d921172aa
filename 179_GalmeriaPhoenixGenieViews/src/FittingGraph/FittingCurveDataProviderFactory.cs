/*
 * Maps a graph configuration to the curve data providers that feed one fitting graph for one side.
 * The class is built with lazily resolved collaborators. Create unwraps most of them into the
 * providers it yields, while a few providers receive the Lazy wrappers themselves. Create is an
 * iterator, so nothing runs until its result is enumerated. It first reloads a per-instance cache
 * of supported response curves when the session identifier changes, then picks providers by graph
 * type and display flags, and finally adds a highlighted-area provider when the configuration
 * lists highlightable curves. The protected virtual Get methods let a derived factory replace
 * single providers.
 */
using System;
using System.Collections.Generic;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.ClientManager;
using Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.AutoFit;
using Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.Verifit;
using Galmeria.Phoenix.BusinessLogic.Office;
using Galmeria.Phoenix.BusinessLogic.ResponseManager;
using Galmeria.Phoenix.BusinessLogic.TrimmerManager;
using Galmeria.Phoenix.BusinessLogic.UndoRedoManager;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Preferences;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.CommonUI.Support.AutoFit;
using Galmeria.Phoenix.CommonUI.Support.Tinnitus;
using Galmeria.Phoenix.Application.BusinessTierFacade;
// using Galmeria.Phoenix.Application.Common;
using Galmeria.Phoenix.Configuration.FeatureToggles;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.GenieViews.Preferences;
using Rationale = Galmeria.Phoenix.BusinessLogic.Rationale;

namespace Galmeria.Phoenix.GenieViews.FittingGraph
{
    /// <summary>
    /// Keeps state between calls to Create in sessionId and supportedResponsesCached, so one
    /// instance remembers the last session it queried and reuses that query result.
    /// </summary>
    public class FittingCurveDataProviderFactory : IFittingCurveDataProviderFactory, ILoggable 
    {
        /// <summary>
        /// Filled only when the container supplies a logger, because the matching constructor
        /// parameter is marked optional and defaults to null.
        /// </summary>
        private readonly Lazy<ILogging<FittingCurveDataProviderFactory>> logging;

        /// <summary>
        /// Collaborators are held as Lazy wrappers, so none of them is created until some code
        /// reads its Value; the constructor never reads one.
        /// </summary>
        protected Lazy<IAutoFitManager> AutoFitManager { get; }

        protected Lazy<IFeedbackSourceCache> FeedbackLimitSourceCache { get; }

        protected Lazy<IPreviousFeedbackLimitCache> PreviousFeedbackLimitCache { get; }

        protected Lazy<ITrimmerManager> TrimmerManager { get; }

        protected Lazy<ITinnitusSupport> TinnitusSupport { get; }

        protected Lazy<IResponseManager> ResponseManager { get; }

        protected Lazy<IPreferenceManager> PreferenceManager { get; }

        protected Lazy<IAutoFitPreferenceManager> AutoFitPreferenceManager { get; }

        protected Lazy<IOfficeClientManager> OfficeClientManager { get; }

        protected Lazy<IClinicalDataManager> ClientDataManager { get; }

        protected Lazy<IAudiogramGraphConfig> AudiogramGraphConfig { get; }

        protected Lazy<ITemporarySessionManager> TemporarySessionManager { get; }

        protected Lazy<IFittingSupport> FittingSupport { get; }

        protected Lazy<IClfsManager> ClfsManager { get; }

        protected Lazy<ITechnicalSettingsManager> TechnicalSettingsManager { get; }

        protected Lazy<IFrequencyLoweringTrimmerHelper> FrequencyLoweringTrimmerHelper { get; }

        protected Lazy<IDisplayDateTimeProvider> DisplayDateTimeProvider { get; }

        protected Lazy<IHighlightedAreaCurveCache> SelectedRangeCache { get; }

        protected Lazy<IQueryFeatureTogglesConfiguration> FeatureToggles { get; }

        /// <summary>
        /// Unlike the other dependencies, this factory delegate is held directly and is passed
        /// unchanged to the audiogram provider and the print speechmapping provider.
        /// </summary>
        protected AudiogramDataProvider.Factory AudiogramDataProviderFactory { get; }

        /// <summary>
        /// Session the cache below was loaded for. It is null until the first load, so a first call
        /// with a non-null id loads the cache, while a first call with a null id matches it and
        /// leaves the cache null.
        /// </summary>
        private string sessionId;
        /// <summary>
        /// Supported response curves for sessionId, handed by reference to every provider yielded
        /// until the session changes.
        /// </summary>
        private IEnumerable<ResponseTypeNode> supportedResponsesCached;

        /// <summary>
        /// The null-conditional read returns null instead of throwing when no logger was injected;
        /// otherwise reading Value creates the logger on first access.
        /// </summary>
        public ILogging Logging => this.logging?.Value;
        
        /// <summary>
        /// Only stores the dependencies, so building the factory resolves none of them.
        /// </summary>
        [ImportingConstructor]
        public FittingCurveDataProviderFactory(
            Lazy<IAutoFitManager> autoFitManager,
            Lazy<IFeedbackSourceCache> feedbackLimitSourceCache,
            Lazy<IPreviousFeedbackLimitCache> previousFeedbackLimitCache,
            Lazy<ITrimmerManager> trimmerManager,
            Lazy<ITinnitusSupport> tinnitusSupport,
            Lazy<IResponseManager> responseManager,
            Lazy<IPreferenceManager> preferenceManager,
            Lazy<IAutoFitPreferenceManager> autoFitPreferenceManager,
            Lazy<IOfficeClientManager> officeClientManager,
            Lazy<IClinicalDataManager> clientDataManager,
            Lazy<IAudiogramGraphConfig> audiogramGraphConfig,
            Lazy<ITemporarySessionManager> temporarySessionManager,
            Lazy<IFittingSupport> fittingSupport,
            Lazy<IClfsManager> clfsManager,
            Lazy<ITechnicalSettingsManager> technicalSettingsManager,
            Lazy<IFrequencyLoweringTrimmerHelper> frequencyLoweringTrimmerHelper,
            Lazy<IDisplayDateTimeProvider> displayDateTimeProvider,
            Lazy<IHighlightedAreaCurveCache> selectedRangeCache,
            Lazy<IQueryFeatureTogglesConfiguration> featureToggles,
            AudiogramDataProvider.Factory audiogramDataProviderFactory,
            [Instance(IsOptional = true)]
            Lazy<ILogging<FittingCurveDataProviderFactory>> logging = null
            )
        {
            this.logging = logging;

            this.AutoFitManager = autoFitManager;
            this.FeedbackLimitSourceCache = feedbackLimitSourceCache;
            this.PreviousFeedbackLimitCache = previousFeedbackLimitCache;
            this.TrimmerManager = trimmerManager;
            this.TinnitusSupport = tinnitusSupport;
            this.ResponseManager = responseManager;
            this.PreferenceManager = preferenceManager;
            this.AutoFitPreferenceManager = autoFitPreferenceManager;
            this.OfficeClientManager = officeClientManager;
            this.ClientDataManager = clientDataManager;
            this.AudiogramGraphConfig = audiogramGraphConfig;
            this.TemporarySessionManager = temporarySessionManager;
            this.FittingSupport = fittingSupport;
            this.ClfsManager = clfsManager;
            this.TechnicalSettingsManager = technicalSettingsManager;
            this.FrequencyLoweringTrimmerHelper = frequencyLoweringTrimmerHelper;
            this.DisplayDateTimeProvider = displayDateTimeProvider;
            this.SelectedRangeCache = selectedRangeCache;
            this.AudiogramDataProviderFactory = audiogramDataProviderFactory;
            this.FeatureToggles = featureToggles;
        }

        /// <summary>
        /// Because the body uses yield return, all of it, including the cache refresh, runs only
        /// when the caller enumerates the result, and it runs again on each new enumeration.
        /// Providers are constructed one at a time as the caller advances, so a caller that stops
        /// early never builds the later ones.
        /// </summary>
        public IEnumerable<ICurveDataProvider> Create(
            GraphConfiguration configuration,
            StrictSide side,
            string fittingSessionId,
            Rationale rationale,
            string locale)
        {
            // Reloads only when the id differs from the previous call. For example, two calls with
            // session A query the response manager once, and a later call with session B queries
            // it a second time.
            if (this.sessionId != fittingSessionId)
            {
                this.sessionId = fittingSessionId;
                // Only the Responses part of the query result is kept, and every branch below
                // shares it.
                supportedResponsesCached = ResponseManager.Value.GetSupportedResponseCurves(fittingSessionId).Responses;
            }
            
            // Each case yields its providers in a fixed order, and callers receive them in that
            // order; the optional highlighted-area provider always comes after them.
            switch (configuration.GraphType)
            {
                // Head gain yields a response provider and then a limit provider, the same pair
                // that coupler, skull and non-AutoFit output graphs get.
                case GraphType.HeadGain:
                    {
                        yield return GetResponseCurvesDataProvider(supportedResponsesCached, configuration, side, fittingSessionId, rationale, locale);
                        yield return GetLimitCurvesDataProvider(supportedResponsesCached, configuration, side, fittingSessionId, locale);
                        break;
                    }
                case GraphType.InsertionGain:
                {
                    // With AutoFit aided curves off, insertion gain gets the normal response and
                    // limit curves plus the frequency composition curves; otherwise exactly one
                    // AutoFit provider is yielded.
                    if (!configuration.ShowAutoFitAidedCurves)
                    {
                        yield return GetResponseCurvesDataProvider(supportedResponsesCached, configuration, side, fittingSessionId, rationale, locale);
                        yield return GetLimitCurvesDataProvider(supportedResponsesCached, configuration, side, fittingSessionId, locale);
                        yield return new FrequencyCompositionCurvesDataProvider(SelectedRangeCache.Value, ResponseManager.Value, TrimmerManager.Value, supportedResponsesCached, configuration, side, fittingSessionId, locale, FrequencyLoweringTrimmerHelper.Value);
                    }
                    else if (!configuration.IsPrintGraph)
                    {
                        // Example: ShowAutoFitAidedCurves true, IsPrintGraph false and
                        // ShowAutoFitAidedCombinedCurves false arrive here and yield only the
                        // step-finish provider, plus a highlighted-area provider if any curves are
                        // highlightable.
                        if (!configuration.ShowAutoFitAidedCombinedCurves)
                        {
                            yield return new AutoFitStepFinishCurvesDataProvider(SelectedRangeCache.Value, TechnicalSettingsManager.Value, TinnitusSupport.Value, ResponseManager.Value, AutoFitPreferenceManager.Value, supportedResponsesCached, configuration, side, fittingSessionId, rationale, locale);
                        }
                        else
                        {
                            yield return new AutoFitStepAidedCurvesDataProvider(SelectedRangeCache.Value, TechnicalSettingsManager.Value, TinnitusSupport.Value, ResponseManager.Value, AutoFitPreferenceManager.Value, supportedResponsesCached, configuration, side, fittingSessionId, rationale, locale);
                        }
                    }
                    else
                    {
                        // A print graph takes priority over the combined flag, and this provider
                        // gets the AutoFit manager instead of the AutoFit preference manager.
                        yield return new AutoFitAidedMeasurementPrintCurvesDataProvider(SelectedRangeCache.Value, TechnicalSettingsManager.Value, AutoFitManager.Value, TinnitusSupport.Value, ResponseManager.Value, supportedResponsesCached, configuration, side, fittingSessionId, rationale, locale);
                    }
                    break;
                }
                case GraphType.CouplerGain:
                case GraphType.SkullGain:
                    {
                        yield return GetResponseCurvesDataProvider(supportedResponsesCached, configuration, side, fittingSessionId, rationale, locale);
                        yield return GetLimitCurvesDataProvider(supportedResponsesCached, configuration, side, fittingSessionId, locale);
                        break;
                    }
                case GraphType.InSituOutput:
                case GraphType.HeadOutput:
                    // In-situ and head output use the same three-way AutoFit choice as insertion
                    // gain, testing the print flag first, and each flag combination ends with the
                    // same provider. Their non-AutoFit branch, however, has no frequency
                    // composition curves.
                    if (configuration.ShowAutoFitAidedCurves)
                    {
                        if (configuration.IsPrintGraph)
                        {
                            yield return new AutoFitAidedMeasurementPrintCurvesDataProvider(SelectedRangeCache.Value, TechnicalSettingsManager.Value, AutoFitManager.Value, TinnitusSupport.Value, ResponseManager.Value, supportedResponsesCached, configuration, side, fittingSessionId, rationale, locale);
                        }
                        else if (configuration.ShowAutoFitAidedCombinedCurves)
                        {
                            yield return new AutoFitStepAidedCurvesDataProvider(SelectedRangeCache.Value, TechnicalSettingsManager.Value, TinnitusSupport.Value, ResponseManager.Value, AutoFitPreferenceManager.Value, supportedResponsesCached, configuration, side, fittingSessionId, rationale, locale);
                        }
                        else
                        {
                            yield return new AutoFitStepFinishCurvesDataProvider(SelectedRangeCache.Value, TechnicalSettingsManager.Value, TinnitusSupport.Value, ResponseManager.Value, AutoFitPreferenceManager.Value, supportedResponsesCached, configuration, side, fittingSessionId, rationale, locale);
                        }
                    }
                    else
                    {
                        yield return GetResponseCurvesDataProvider(supportedResponsesCached, configuration, side, fittingSessionId, rationale, locale);
                        yield return GetLimitCurvesDataProvider(supportedResponsesCached, configuration, side, fittingSessionId, locale);
                    }
                    break;
                case GraphType.CouplerOutput:
                case GraphType.SkullOutput:
                    {
                        yield return GetResponseCurvesDataProvider(supportedResponsesCached, configuration, side, fittingSessionId, rationale, locale);
                        yield return GetLimitCurvesDataProvider(supportedResponsesCached, configuration, side, fittingSessionId, locale);

                        break;
                    }
                // All four input-output graph types yield a single provider, with no limit curves.
                case GraphType.InSituInputOutput:
                case GraphType.CouplerInputOutput:
                case GraphType.HeadInputOutput:
                case GraphType.SkullInputOutput:
                    {
                        yield return GetInputOutputCurvesDataProvider(supportedResponsesCached, configuration, side, fittingSessionId, locale);
                        break;
                    }
                case GraphType.SPLogram:
                    {
                        // SPLogram uses its own curve provider, which also gets the clinical data
                        // manager and the audiogram graph configuration, followed by limit and
                        // frequency composition curves.
                        yield return new SplogramCurvesDataProvider(SelectedRangeCache.Value, ResponseManager.Value, TinnitusSupport.Value, ClientDataManager.Value, supportedResponsesCached, configuration, AudiogramGraphConfig.Value, side, fittingSessionId, rationale, locale);
                        yield return GetLimitCurvesDataProvider(supportedResponsesCached, configuration, side, fittingSessionId, locale);
                        yield return new FrequencyCompositionCurvesDataProvider(SelectedRangeCache.Value, ResponseManager.Value, TrimmerManager.Value, supportedResponsesCached, configuration, side, fittingSessionId, locale, FrequencyLoweringTrimmerHelper.Value);
                        break;
                    }
                case GraphType.FLogram:
                    {
                        yield return GetFlogramCurvesDataProvider(supportedResponsesCached, configuration, side, fittingSessionId, rationale, locale);
                        yield return GetLimitCurvesDataProvider(supportedResponsesCached, configuration, side, fittingSessionId, locale);
                        yield return new FrequencyCompositionCurvesDataProvider(SelectedRangeCache.Value, ResponseManager.Value, TrimmerManager.Value, supportedResponsesCached, configuration, side, fittingSessionId, locale, FrequencyLoweringTrimmerHelper.Value);
                        break;
                    }
                // The audiological view yields five providers, the most of any case: audiological
                // curves, audiogram response curves, limits, the audiogram itself and frequency
                // composition.
                case GraphType.AudiologicalView:
                    {
                        yield return new AudiologicalCurvesDataProvider(SelectedRangeCache.Value, TinnitusSupport.Value, ResponseManager.Value, supportedResponsesCached, configuration, side, fittingSessionId, locale);
                        yield return GetAudiogramResponseCurvesDataProvider(supportedResponsesCached, configuration, side, fittingSessionId, locale);
                        yield return GetLimitCurvesDataProvider(supportedResponsesCached, configuration, side, fittingSessionId, locale);
                        // Needs only side and configuration here; the hook passes the graph
                        // configuration as a Lazy wrapper together with the audiogram data
                        // provider factory.
                        yield return GetAudiogramCurvesDataProvider(side, configuration);
                        yield return new FrequencyCompositionCurvesDataProvider(SelectedRangeCache.Value, ResponseManager.Value, TrimmerManager.Value, supportedResponsesCached, configuration, side, fittingSessionId, locale, FrequencyLoweringTrimmerHelper.Value);
                        break;
                    }
                case GraphType.AutoFitCalibration:
                    {
                        yield return new AutoFitCalibrationCurvesDataProvider(SelectedRangeCache.Value, TechnicalSettingsManager.Value, TinnitusSupport.Value, ResponseManager.Value, supportedResponsesCached, configuration, side, fittingSessionId, locale);
                        break;
                    }
                case GraphType.AutoFitUnaidedMeasurement:
                    {
                        yield return new AutoFitUnaidedMeasurementCurvesDataProvider(SelectedRangeCache.Value, TechnicalSettingsManager.Value, TinnitusSupport.Value, ResponseManager.Value, supportedResponsesCached, configuration, side, fittingSessionId, locale);
                        // This provider gets the Lazy wrappers rather than resolved values, so its
                        // managers are created only if it reads them.
                        yield return new AudiometricReugCurvesDataProvider(side, fittingSessionId, configuration,
                            ClientDataManager, AutoFitManager, DisplayDateTimeProvider, TemporarySessionManager);
                        break;
                    }
                case GraphType.ClfsGraph:
                {
                    // CLFS curves take the CLFS manager as a Lazy wrapper and do not receive the
                    // cached supported responses.
                    yield return new ClfsCurvesDataProvider(configuration, side, fittingSessionId, locale, ClfsManager, SelectedRangeCache.Value);
                    break;
                }
                case GraphType.Speechmapping:
                    {
                        // The print variant stands alone and gets the audiogram data provider
                        // factory, while the screen variant is paired with audiogram response
                        // curves.
                        if (configuration.IsPrintGraph)
                        {                            
                            yield return new SpeechmappingPrintCurvesDataProvider(SelectedRangeCache.Value, TechnicalSettingsManager.Value, AutoFitManager.Value, ResponseManager.Value, TinnitusSupport.Value, AudiogramDataProviderFactory, supportedResponsesCached, configuration, side, fittingSessionId, rationale, locale);
                        }
                        else
                        {
                            yield return new SpeechmappingCurvesDataProvider(SelectedRangeCache.Value, TechnicalSettingsManager.Value, AutoFitManager.Value, ResponseManager.Value, TinnitusSupport.Value, supportedResponsesCached, configuration, side, fittingSessionId, rationale, locale);
                            yield return GetAudiogramResponseCurvesDataProvider(supportedResponsesCached, configuration, side, fittingSessionId, locale);
                        }
                        break;
                    }
                default:
                    {
                        // Any graph type without a case of its own is logged as a warning and then
                        // falls back to a single response provider.
                        this.Log().Warn("GraphType.{0} is currently not implemented", configuration.GraphType);
                        yield return GetResponseCurvesDataProvider(supportedResponsesCached, configuration, side, fittingSessionId, rationale, locale);
                        break;
                    }
            }

            // Checked for every graph type after the case providers. Because this is an iterator,
            // the count is read only after the caller has consumed all earlier providers.
            if (configuration.HighlightableCurves.Count > 0)
            {
                // Receives the Lazy cache wrapper itself rather than its resolved value, unlike
                // the providers above.
                yield return new HighlightedAreaCurveDataProvider(configuration, side, fittingSessionId, locale, SelectedRangeCache);
            }
        }

        /// <summary>
        /// The virtual hooks from here on let a subclass swap one provider type without rewriting
        /// Create; each call builds a new instance.
        /// </summary>
        protected virtual AudiogramCurvesDataProvider GetAudiogramCurvesDataProvider(StrictSide side, GraphConfiguration configuration)
        {
            return new AudiogramCurvesDataProvider(side, configuration, this.AudiogramGraphConfig, this.AudiogramDataProviderFactory);
        }

        /// <summary>
        /// Client data manager and graph configuration are passed as Lazy wrappers, while the
        /// response manager and the highlighted-range cache are resolved here.
        /// </summary>
        protected virtual AudiogramResponseCurvesDataProvider GetAudiogramResponseCurvesDataProvider(IEnumerable<ResponseTypeNode> supportedResponses, GraphConfiguration configuration, StrictSide side, string fittingSessionId, string locale)
        {
            return new AudiogramResponseCurvesDataProvider(SelectedRangeCache.Value, this.ClientDataManager, this.ResponseManager.Value, supportedResponsesCached, configuration, this.AudiogramGraphConfig, side, fittingSessionId, locale);
        }

        /// <summary>
        /// Input-output curves get the trimmer manager but neither technical settings nor tinnitus
        /// support.
        /// </summary>
        protected virtual InputOutputCurvesDataProvider GetInputOutputCurvesDataProvider(IEnumerable<ResponseTypeNode> supportedResponses, GraphConfiguration configuration, StrictSide side, string fittingSessionId, string locale)
        {
            return new InputOutputCurvesDataProvider(SelectedRangeCache.Value, ResponseManager.Value, TrimmerManager.Value, supportedResponses, configuration, side, fittingSessionId, locale);
        }

        /// <summary>
        /// Limit curves combine the feedback limit source cache and the previous feedback limit
        /// cache with trimmer and tinnitus data; most graph types in Create include this provider.
        /// </summary>
        protected virtual LimitCurvesDataProvider GetLimitCurvesDataProvider(IEnumerable<ResponseTypeNode> supportedResponses, GraphConfiguration configuration, StrictSide side, string fittingSessionId, string locale)
        {
            return new LimitCurvesDataProvider(SelectedRangeCache.Value, ResponseManager.Value, FeedbackLimitSourceCache.Value, TrimmerManager.Value, TinnitusSupport.Value, PreviousFeedbackLimitCache.Value, supportedResponses, configuration, side, fittingSessionId, locale);
        }

        /// <summary>
        /// The response provider used for gain and output graphs and as the fallback for unhandled
        /// graph types; it is the only hook here that receives the rationale.
        /// </summary>
        protected virtual ResponseCurvesDataProvider GetResponseCurvesDataProvider(IEnumerable<ResponseTypeNode> supportedResponses, GraphConfiguration configuration, StrictSide side, string fittingSessionId, Rationale rationale, string locale)
        {
            return new ResponseCurvesDataProvider(SelectedRangeCache.Value, TechnicalSettingsManager.Value, TinnitusSupport.Value, ResponseManager.Value, supportedResponses, configuration, side, fittingSessionId, rationale, locale);
        }

        protected virtual CurveDataProvider GetFlogramCurvesDataProvider(IEnumerable<ResponseTypeNode> supportedResponses, GraphConfiguration configuration, StrictSide side, string fittingSessionId, Rationale rationale, string locale)
        {
            throw new InvalidOperationException("FLOgram curves data provider is not implemented.");
        }
    }
}
