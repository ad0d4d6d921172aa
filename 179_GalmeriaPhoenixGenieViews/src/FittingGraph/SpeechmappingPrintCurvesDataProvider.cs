/*
 * Produces the speechmapping curves for a printed report for one side. GetCurves first replaces
 * the configuration's input levels with the distinct measured ones. It then gathers auto-fit print
 * curves for the speechmapping procedure and turns them into HTL, UCL, target, MPO target and
 * LTASS curves before appending the base provider's curves. The constructor hooks a signal-type
 * label resolver into the shared configuration, and that resolver returns text only after a
 * GetCurves call has produced at least one curve. Response definitions from the base class are
 * filtered through a lazily created aided-curve checker whose cache is refreshed on every call.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic.AutoFit;
using Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.AutoFit;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.ResponseManager;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.CommonUI.Support.AudiogramSupport;
using Galmeria.Phoenix.CommonUI.Support.AutoFit;
using Galmeria.Phoenix.CommonUI.Support.Preferences.Enums;
using Galmeria.Phoenix.CommonUI.Support.Tinnitus;
using Galmeria.Phoenix.GenieViews.Preferences;
using CouplerType = Galmeria.Phoenix.CommonUI.Support.Preferences.Enums.CouplerType;

namespace Galmeria.Phoenix.GenieViews.FittingGraph
{
    public class SpeechmappingPrintCurvesDataProvider : ResponseCurvesDataProvider
    {
        private const string PerformanceSensorName = "SpeechmappingPrintCurvesDataProvider";

        /// <summary>
        /// Set by each GetCurves call and false until then, which keeps GetSignalTypeLabel
        /// returning an empty string.
        /// </summary>
        private bool containsCurve;
        private readonly IAutoFitManager autoFitManager;
        private CanAddAutoFitAidedCurve canAddAidedCurve;
        private readonly AudiogramDataProvider.Factory audiogramDataProviderFactory;

        private CanAddAutoFitAidedCurve CanAddAidedCurve
        {
            get
            {
                canAddAidedCurve = canAddAidedCurve ?? new CanAddAutoFitAidedCurve(FittingSessionId, Side, Configuration.InputLevels, Configuration.SpeechmappingCurves, autoFitManager);
                return canAddAidedCurve;
            }
        }

        /// <summary>
        /// Nothing in this class adds factories to this collection.
        /// </summary>
        private Collection<UiCurvesFactory> uiCurvesFactories = new Collection<UiCurvesFactory>();

        public SpeechmappingPrintCurvesDataProvider(
            IHighlightedAreaCurveCache selectedRangeCache,
            ITechnicalSettingsManager technicalSettingsManager,
            IAutoFitManager autoFitManager,
            IResponseManager responseManager,
            ITinnitusSupport tinnitusSupport,
            AudiogramDataProvider.Factory audiogramDataProviderFactory,
            IEnumerable<ResponseTypeNode> supportedResponses,
            GraphConfiguration configuration,
            StrictSide side,
            string fittingSessionId,
            Rationale rationale,
            string locale,
            System.Func<string, string> labelKeyDecorator = null)
            : base(selectedRangeCache, technicalSettingsManager, tinnitusSupport, responseManager, supportedResponses, configuration, side, fittingSessionId, rationale, locale, labelKeyDecorator)
        {
            this.autoFitManager = autoFitManager;
            this.audiogramDataProviderFactory = audiogramDataProviderFactory;
            // The configuration object is passed in by the caller, so this label resolver is
            // installed on it and applies to anything else that reads the same configuration.
            configuration.SignalTypeLabelResolver = GetSignalTypeLabel;
        }

        protected override IEnumerable<UiCurvesFactory> UiCurvesFactories
        {
            get
            {
                return uiCurvesFactories;
            }
        }

        protected override IEnumerable<ResponseDefinition> CreateResponseDefinitions(UiCurvesFactory factory)
        {
            using (this.Sensor("CreateResponseDefinitions"))
            {
                var definitions = base.CreateResponseDefinitions(factory);

                // The cache is refreshed on every call here. The base definitions and the filter
                // are both deferred, so they run when the result is enumerated.
                CanAddAidedCurve.RefreshCache();
                var response = from definition in definitions where CanAddAidedCurve.CanAddCurve(definition.Stimuli, factory.UiCurveType) select definition;
                return response;
            }
        }

        public override IEnumerable<Curve> GetCurves()
        {
            using (this.Sensor("GetCurves"))
            {
                var curves = new List<Curve>();

                var inputLevels = GetInputLevels().ToArray();
                // Overwriting the configured levels here means that base.GetCurves below, and
                // anything else reading this configuration afterwards, sees only the measured
                // levels.
                Configuration.InputLevels = inputLevels.Select(l => (double)l);
                // The graph type is mapped to a response type assuming a 2cc coupler.
                var printCurves = autoFitManager.GetPrintCurves(FittingSessionId, RemProcedure.Speechmapping /* Speech */, Side, Configuration.GraphType.ToResponseType(CouplerType.Coupler2Cc));
                var sessionAudiogram = audiogramDataProviderFactory().GetSessionAudiogram();

                // Curves are appended in this factory order, and the base provider's curves come
                // last. Each factory receives the same print-curve data.
                var factories = new AutoFitPrintCurvesFactory[]
                                    {
                                        new HtlAutoFitPrintCurvesFactory(Locale, sessionAudiogram.Audiograms[Side][AudiogramType.Ac]), // Htl: the HTL-internal curve is the AC audiogram (HtlInternalCurvesFactory)
                                        new UclAutoFitPrintCurvesFactory(Locale, sessionAudiogram.Audiograms[Side][AudiogramType.Ucl]), 
                                        new TargetResponseAutoFitPrintCurvesFactory(Locale, inputLevels), 
                                        new MpoTargetResponseAutoFitPrintCurvesFactory(Locale, inputLevels), 
                                        new LtassAutoFitPrintCurvesFactory(Locale, inputLevels)
                                    };

                foreach (var curveFactory in factories)
                {
                    curves.AddRange(curveFactory.GetCurves(printCurves));
                }

                curves.AddRange(base.GetCurves());

                containsCurve = curves.Any();

                return curves;
            }
        }

        private IEnumerable<int> GetInputLevels()
        {
            var measuredInputLevels = new List<int>();
            measuredInputLevels.AddRange(autoFitManager.GetAutomaticMeasuredInputLevels(FittingSessionId, RemProcedure.Speechmapping /* Speech */).Value(Side));
            measuredInputLevels.AddRange(autoFitManager.GetManualMeasuredInputLevels(FittingSessionId, RemProcedure.Speechmapping /* Speech */).Value(Side));

            // Automatic and manual measurements are combined and duplicates removed. For example,
            // automatic 50 and 65 with manual 65 and 80 give 50, 65 and 80.
            return measuredInputLevels.Distinct();
        }

        private string GetSignalTypeLabel(SignalType signalType)
        {
            if (!containsCurve)
            {
                return string.Empty;
            }

            // The enum name forms the resource key, so SignalType.NormalSpeech looks up
            // String.Graph.Options.NormalSpeech.Label in the provider's locale.
            return PhoenixStringExtension.GetString("String.Graph.Options." + signalType + ".Label", Locale);
        }

        private System.IDisposable Sensor(string name)
        {
            return this.Logger<SpeechmappingPrintCurvesDataProvider>().CreatePerformanceSensor(PerformanceSensorName, name);
        }
    }
}
