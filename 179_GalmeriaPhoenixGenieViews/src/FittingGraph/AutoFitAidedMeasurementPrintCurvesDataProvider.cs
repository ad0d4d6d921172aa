/*
 * Produces the print version of the auto-fit aided measurement graph for one ear from print curves
 * held by the auto-fit manager, and supplies no UI curve factories. The constructor registers
 * GetSignalTypeLabel as the configuration's signal type label resolver and reads once whether the
 * manual measurement is selected for this ear. GetCurves chooses the input levels to plot and
 * writes them into the configuration. It then runs a target factory and one aided factory over the
 * fetched print curves and records whether any curve resulted. That flag makes the label resolver
 * return an empty string until a GetCurves call has produced at least one curve.
 */
namespace Galmeria.Phoenix.GenieViews.FittingGraph
{
    using System.Collections.Generic;
    using System.Linq;
    using Galmeria.Phoenix.BusinessLogic;
    using Galmeria.Phoenix.BusinessLogic.AutoFit;
    using Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.AutoFit;
    using Galmeria.Phoenix.BusinessLogic.ResponseManager;
    using Galmeria.Phoenix.CommonUI;
    using Galmeria.Phoenix.CommonUI.Support;
    using Galmeria.Phoenix.CommonUI.Support.AutoFit;
    using Galmeria.Phoenix.CommonUI.Support.Preferences.Enums;
    using Galmeria.Phoenix.CommonUI.Support.Tinnitus;
    using Galmeria.Phoenix.GenieViews.Preferences;

    internal class AutoFitAidedMeasurementPrintCurvesDataProvider : ResponseCurvesDataProvider
    {
        private readonly IAutoFitManager autoFitManager;

        private readonly bool showManualMeasurement;

        /// <summary>
        /// Written by each GetCurves call; stays false before the first call.
        /// </summary>
        private bool containsCurve = false;

        public AutoFitAidedMeasurementPrintCurvesDataProvider(IHighlightedAreaCurveCache selectedRangeCache,
                                                              ITechnicalSettingsManager technicalSettingsManager,
                                                              IAutoFitManager autoFitManager,
                                                              ITinnitusSupport tinnitusSupport,
                                                              IResponseManager responseManager,
                                                              IEnumerable<ResponseTypeNode> supportedResponses,
                                                              GraphConfiguration configuration,
                                                              StrictSide side,
                                                              string fittingSessionId,
                                                              Rationale rationale,
                                                              string locale)
            : base(
                selectedRangeCache,
                technicalSettingsManager,
                tinnitusSupport,
                responseManager,
                supportedResponses,
                configuration,
                side,
                fittingSessionId,
                rationale,
                locale)
        {
            this.autoFitManager = autoFitManager;

            // The shared configuration now calls back into this instance for signal type labels,
            // so those labels follow this provider's latest GetCurves result.
            configuration.SignalTypeLabelResolver = this.GetSignalTypeLabel;

            // Read once, so a later change to the manual selection does not switch the aided
            // factory this instance uses.
            this.showManualMeasurement = this.autoFitManager.IsManualMeasurementSelected(this.FittingSessionId).Value(this.Side);
        }

        /// <summary>
        /// The empty list leaves the curves to the print factories inside GetCurves.
        /// </summary>
        protected override IEnumerable<UiCurvesFactory> UiCurvesFactories => new List<UiCurvesFactory>();

        public override IEnumerable<Curve> GetCurves()
        {
            var resultCurve = new List<Curve>();

            var manualInputLevels = this.GetManualInputLevels();
            var automaticInputLevels = this.GetAutomaticInputLevels();
            var targetInputLevels = this.GetTargetInputLevels(manualInputLevels, automaticInputLevels);
            // Side effect: the configuration's input levels are replaced with the chosen levels as
            // doubles before any curve is built.
            this.Configuration.InputLevels = targetInputLevels.Select(l => (double)l);

            var prints = this.autoFitManager.GetPrintCurves(this.FittingSessionId, RemProcedure.AutoFit /* Initial */, this.Side, this.Configuration.GraphType.ToResponseType(CouplerType.RealEar));

            // The array order sets the result order: target curves first, then either manual or
            // automatic aided curves, never both.
            var autoFitPrintCurvesFactories = new AutoFitPrintCurvesFactory[]
                {
                    new TargetResponseAutoFitPrintCurvesFactory(this.Locale, targetInputLevels),
                    this.showManualMeasurement
                        ? new AidedManualAutoFitPrintCurvesFactory(this.Locale, manualInputLevels)
                        : new AidedAutomaticAutoFitPrintCurvesFactory(this.Locale, automaticInputLevels)
                };

            foreach (var factory in autoFitPrintCurvesFactories)
            {
                resultCurve.AddRange(factory.GetCurves(prints));
            }

            this.containsCurve = resultCurve.Any();
            return resultCurve;
        }

        private string GetSignalTypeLabel(SignalType signalType)
        {
            // An empty label is returned while the last GetCurves produced no curves, and also
            // before the first call.
            if (!this.containsCurve)
            {

                return string.Empty;
            }

            // The signal type's name is inserted into the resource key, and the key is resolved
            // for the provider's locale.
            var key = $"String.Graph.Options.{signalType}.Label";
            var result = key.GetString(this.Locale);
            return result;
        }

        private int[] GetManualInputLevels()
        {
            return this.autoFitManager.GetManualMeasuredInputLevels(this.FittingSessionId, RemProcedure.AutoFit /* Initial */).Value(this.Side);
        }

        private int[] GetAutomaticInputLevels()
        {
            return this.autoFitManager.GetAutomaticMeasuredInputLevels(this.FittingSessionId, RemProcedure.AutoFit /* Initial */).Value(this.Side);
        }

        private int[] GetTargetInputLevels(int[] manualLevels, int[] automaticLevels)
        {
            // Falls back when the preferred set is empty. With manual selected, manual [] and
            // automatic [50, 65, 80] return [50, 65, 80]. If both are empty, the empty automatic
            // array is returned. A null array would throw on Length.
            var targetLevels = this.showManualMeasurement ? manualLevels : automaticLevels;

            if (targetLevels.Length == 0)
            {
                return (manualLevels.Length == 0) ? automaticLevels : manualLevels;
            }

            return targetLevels;
        }
    }
}
