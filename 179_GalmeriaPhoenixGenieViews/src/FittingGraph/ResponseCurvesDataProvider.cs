/*
 * Frequency curve provider for instrument response curves, with target and tinnitus curves added
 * when the configuration's show flags are set at first use. Response definitions are not one per
 * curve type. Instead, each source curve type of a factory that the configuration supports gets
 * one definition per configured input level. Near-threshold and near-MCL frequency responses
 * always use a pure warble tone stimulus; other types follow the configured signal type.
 */
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.ResponseManager;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.CommonUI.Support.Tinnitus;
// No part holds this namespace, nothing here uses it: using Galmeria.Phoenix.BusinessLogic.Measurement;
using Galmeria.Phoenix.GenieViews.Preferences;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
// No part holds this namespace, nothing here uses it: using Galmeria.Phoenix.BusinessLogic.CoreContract;
using Galmeria.Phoenix.CommonUI.Support.Preferences.Enums;


namespace Galmeria.Phoenix.GenieViews.FittingGraph
{
    public class ResponseCurvesDataProvider : FrequencyCurvesDataProvider
    {
        private readonly ITechnicalSettingsManager technicalSettingsManager;
        private readonly ITinnitusSupport tinnitusSupport;
        private Collection<UiCurvesFactory> uiCurvesFactories;

        /// <summary>
        /// Passed to the target factory; being protected, subclasses can also read it.
        /// </summary>
        protected Rationale Rationale { get; }

        public ResponseCurvesDataProvider(IHighlightedAreaCurveCache selectedRangeCache, ITechnicalSettingsManager technicalSettingsManager,
            ITinnitusSupport tinnitusSupport, IResponseManager responseManager,
            IEnumerable<ResponseTypeNode> supportedResponses, GraphConfiguration configuration,
            StrictSide side, string fittingSessionId, Rationale rationale, string locale, Func<string, string> labelKeyDecorator = null)
            : base(selectedRangeCache, responseManager, supportedResponses, configuration, side, fittingSessionId, locale, labelKeyDecorator)
        {
            this.technicalSettingsManager = technicalSettingsManager;
            this.tinnitusSupport = tinnitusSupport;
            Rationale = rationale;
        }

        protected override IEnumerable<UiCurvesFactory> UiCurvesFactories
        {
            get
            {
                if (uiCurvesFactories == null)
                {
                    // The instrument response factory is always present; the other two depend on
                    // flags read only during this first build.
                    uiCurvesFactories = new Collection<UiCurvesFactory>
                    {
                        new InstrumentResponseCurvesFactory(this.technicalSettingsManager, this.Configuration, this.FittingSessionId, this.Side, this.Locale, this.LabelKeyDecorator)
                    };

                    if (Configuration.ShowTarget)
                    {
                        uiCurvesFactories.Add(new TargetResponseCurvesFactory(this.Configuration, this.Rationale, this.Locale, this.LabelKeyDecorator));
                    }

                    if (Configuration.ShowTinnitus)
                    {
                        uiCurvesFactories.Add(new TinnitusCurveFactory(this.tinnitusSupport,
                            Configuration, FittingSessionId, Locale));
                    }
                }

                return uiCurvesFactories;
            }
        }

        protected override IEnumerable<ResponseDefinition> CreateResponseDefinitions(UiCurvesFactory factory)
        {
            // Example: two supported source types and three input levels give six definitions, and
            // unsupported types add none. The result is lazy, so the definitions are rebuilt each
            // time it is enumerated.
            return factory.SourceCurveTypes.Where(curveType => Configuration.SupportedCurveTypes.Contains(curveType))
                .SelectMany(curveType => CreateLevelDependentResponseDefinitions(curveType));
        }

        private IEnumerable<ResponseDefinition> CreateLevelDependentResponseDefinitions(CurveType curveType)
        {
            // With no input levels configured, this curve type adds no definitions; an empty level
            // list gives the same result.
            if (Configuration.InputLevels == null)
            {
                return Enumerable.Empty<ResponseDefinition>();
            }
            var responseType = GraphTypeConverter.ToResponseType(Configuration.GraphType, Configuration.CouplerType);
            var stimuliType = SignalTypeConverter.ToStimulusType(Configuration.SignalType);
            // These two types override the configured signal type with a pure warble tone.
            if (curveType == CurveType.FrequencyResponseNearThreshold || curveType == CurveType.FrequencyResponseNearMcl)
            {
                stimuliType = SignalTypeConverter.ToStimulusType(SignalType.PureWarbleTone);
            }
            var freeFieldAngle = IncidenceAngleConverter.ToFreeFieldAngle(this.Configuration.IncidenceAngle);
            var broadbandGrid = BroadbandResolutionConverter.ToBroadbandGrid(this.Configuration.BroadbandResolution);
            // The converted values are computed once per curve type and shared by all of its level
            // definitions; each level is passed with them to the inherited overload.
            return Configuration.InputLevels.Select(level => CreateResponseDefinition(curveType, responseType, stimuliType, level, freeFieldAngle, broadbandGrid));
        }        
    }
}
