/*
 * Builds the per-ear report data for the insertion-gain (aided condition) AutoFit report.
 * Initialize first runs the base initialization, then, for each ear that has AutoFit data,
 * composes the aided data, then the unaided data, and then the adjustment type. That order is
 * required because ComposeAdjustmentType appends its item to the aided measurement's data for the
 * same side. All of this work runs inside a performance sensor. HasMeasurements decides per side
 * whether the report has anything to show.
 */
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.AutoFit;
using Galmeria.Phoenix.BusinessLogic.Office;
using Galmeria.Phoenix.BusinessLogic.ClientManager;
using Galmeria.Phoenix.BusinessLogic.InstrumentSelectionManager;
using Galmeria.Phoenix.BusinessLogic.TrimmerManager;
using Galmeria.Phoenix.BusinessLogic.AcousticsManager;
using Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.AutoFit;
using Galmeria.Phoenix.GenieViews.Preferences;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.CommonUI.Support.AutoFit;
using Galmeria.Phoenix.CommonUI.Support.FittingGraph;
using Galmeria.Phoenix.CommonUI.Support.LocalControls;
// using Galmeria.Phoenix.CommonUI.Support.Reports;
using System;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.GenieViews.Reports;
using AutoFitPrintData = Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.AutoFitPrintData; // the print data 215's IAutoFitManager hands out


namespace Galmeria.Phoenix.GenieViews.AutoFitReport
{
    [Export(typeof(AutoFitInsertionGainReportViewModel), IsSingleton = false)]
    public class AutoFitInsertionGainReportViewModel : AutoFitReportViewModelBase, ILoggable
    {
        /// <summary>
        /// The sensor category is the class name, so timings from this view model are grouped under
        /// it.
        /// </summary>
        private const string PerformanceSensorName = nameof(AutoFitInsertionGainReportViewModel);
        /// <summary>
        /// Kept as well as passed to the base, because ComposeUnaidedMeasurementData formats the
        /// measurement date through it.
        /// </summary>
        private readonly Lazy<IDisplayDateTimeProvider> displayDateTimeProvider;
        private readonly Lazy<ILogging<AutoFitInsertionGainReportViewModel>> logging;

        /// <summary>
        /// The logging import is optional, so this is null when none was supplied.
        /// </summary>
        public ILogging Logging => this.logging?.Value;

        [ImportingConstructor]
        public AutoFitInsertionGainReportViewModel(IViewModelSupport viewModelSupport,
            Lazy<IOfficeClientManager> clientManager,
            Lazy<IClinicalDataManager> clinicalDataManager,
            Lazy<IInstrumentSelectionManager> instrumentSelectionManager,
            Lazy<IOfficeSessionManager> sessionManager,
            Lazy<IFittingSupport> fittingSupport,
            Lazy<ITemporarySessionManager> temporarySessionManager,
            Lazy<ITrimmerManager> trimmerManager,
            Lazy<IAcousticsManager> acousticsManager,
            Lazy<IFrequencyLoweringTrimmerHelper> frequencyLoweringTrimmerHelper,
            Lazy<IAutoFitManager> autoFitManager,
            Lazy<ISortingService> sortingService,
            Lazy<IPhoenixStringResolver> stringResolver,
            Lazy<IDisplayDateTimeProvider> displayDateTimeProvider,
            Lazy<IProgramInfoProvider> programInfoProvider,
            Lazy<ILocalControlsSupport> localControlsSupport,
            Lazy<INoiseSuppressionSupport> noiseSuppressionSupport,
            [Instance(IsOptional = true)] Lazy<ILogging<AutoFitInsertionGainReportViewModel>> logging = null)
            : base(viewModelSupport,
            clientManager,
            clinicalDataManager,
            instrumentSelectionManager,
            sessionManager,
            fittingSupport,
            temporarySessionManager,
            trimmerManager,
            acousticsManager,
            frequencyLoweringTrimmerHelper,
            autoFitManager,
            sortingService,
            stringResolver,
            displayDateTimeProvider,
            programInfoProvider,
            localControlsSupport,
            noiseSuppressionSupport)
        {
            this.displayDateTimeProvider = displayDateTimeProvider;
            this.logging = logging;
        }

        /// <summary>
        /// Fixed to AidedCondition, and used when naming the unaided graph view.
        /// </summary>
        protected override RemProcedure RemProcedure => RemProcedure.AidedCondition;

        public override void Initialize(object state, string locale)
        {
            using (Sensor("Initialize"))
            {
                base.Initialize(state, locale);
                // Sides without AutoFit data are skipped entirely, so nothing is composed for
                // them.
                foreach (StrictSide side in new[] { StrictSide.Left, StrictSide.Right })
                {
                    if (this.HasAutoFitData.Value(side))
                    {
                        ComposeAidedMeasurementData(this.AidedMeasurement, locale, side);
                        ComposeUnaidedMeasurementData(this.UnaidedMeasurement, locale, side);
                        // Runs after ComposeAidedMeasurementData because it appends to the aided
                        // measurement's data for this side.
                        ComposeAdjustmentType(locale, side);
                    }
                }
            }
        }

        /// <summary>
        /// Builds a data block with a date item and a signal-type item for the unaided graph, then
        /// stores it under the given side. It repeats the caller's HasAutoFitData guard.
        /// </summary>
        private void ComposeUnaidedMeasurementData(AutoFitReportMeasurement measurement, string locale, StrictSide side)
        {
            if (this.HasAutoFitData.Value(side))
            {
                AutoFitPrintData printData = PrintData.Value(side);
                AutoFitReportMeasurementData data = new AutoFitReportMeasurementData(
                    new AutoFitGraphName(AutoFitStep.UnaidedCondition, side, RemProcedure, true).View)
                {
                };

                // A date is shown only when a REUG measurement exists; otherwise the description
                // stays empty.
                DateTime? measurementDate = ReportHelpers.HasReugMeasurement(printData)
                    ? (DateTime?)printData.ReugMeasurementDate
                    : null;
                data.Items.Add(new UIDataItem
                {
                    LabelKey = "String.AutoFitReport.Measurement.Date.Label",
                    Locale = locale,
                    Description = measurementDate.HasValue ? this.displayDateTimeProvider.Value.ToShortDateString(measurementDate.Value) : string.Empty
                });
                string description = string.Empty;
                // Enum.TryParse returns false for a null or unrecognised signal name, which leaves
                // the description empty.
                if (Enum.TryParse(printData.ReugMeasurementSignalType, out StimuliType reugMeasurementSignalType))
                {
                    var signalType = SignalTypeConverter.ToSignalType(reugMeasurementSignalType);
                    description = signalType.ToString();
                }
                // For example, a REUG measurement with a parsed signal named X gives
                // "String.Preferences.Print.Command.InputSpectrum.X.Label". With no REUG
                // measurement or no parsed name, the key is "String.Empty".
                data.Items.Add(new UIDataItem
                {
                    LabelKey = "String.AutoFitReport.Measurement.Signal.Label",
                    Locale = locale,
                    DescriptionKey = ReportHelpers.HasReugMeasurement(printData) ? !string.IsNullOrEmpty(description) ? $"String.Preferences.Print.Command.InputSpectrum.{description}.Label" : "String.Empty" : "String.Empty"
                });

                measurement.MeasurementData.Assign(side, data);
            }
        }

        /// <summary>
        /// The data block here only collects the one item. Its items are copied into the aided
        /// measurement's existing data for this side rather than stored themselves.
        /// </summary>
        private void ComposeAdjustmentType(string locale, StrictSide side)
        {
            if (this.HasAutoFitData.Value(side))
            {
                AutoFitPrintData printData = PrintData.Value(side);
                AutoFitReportMeasurementData data = new AutoFitReportMeasurementData(
                    new AutoFitGraphName(AutoFitStep.AdjustmentType, side, RemProcedure.AidedCondition, true).View)
                {
                };

                // A null AidedMeasurementDate becomes DateTime.MinValue through GetValueOrDefault,
                // so a missing date and MinValue both give "String.Empty". Any other date gives a
                // key built from the AdjustmentType value.
                data.Items
                    .Add(new UIDataItem
                    {
                        LabelKey = "String.AutoFitReport.Measurement.AdjustmentsApplied.Label",
                        Locale = locale,
                        DescriptionKey = printData.AidedMeasurementDate.GetValueOrDefault() != DateTime.MinValue
                        ? $"String.AutoFitReport.Measurement.AutoFitAdjustmentType.{printData.AdjustmentType}.Label"
                        : "String.Empty"
                    });

                this.AidedMeasurement.MeasurementData.Value(side).Items.AddRange(data.Items);
            }
        }

        /// <summary>
        /// The returned sensor times the work until it is disposed at the end of the using block.
        /// </summary>
        private IDisposable Sensor(string name) => this.Log().CreatePerformanceSensor(PerformanceSensorName, name);

        /// <summary>
        /// A side counts only if its print data has a Style and ReportHelpers reports an aided
        /// measurement. A null Style short-circuits the helper call.
        /// </summary>
        protected override Sideable<bool> HasMeasurements()
        {
            return new Sideable<bool>
            {
                Left = this.PrintData.Left.Style != null && ReportHelpers.HasAidedMeasurement(this.PrintData.Left),
                Right = this.PrintData.Right.Style != null && ReportHelpers.HasAidedMeasurement(this.PrintData.Right)
            };
        }
    }
}
