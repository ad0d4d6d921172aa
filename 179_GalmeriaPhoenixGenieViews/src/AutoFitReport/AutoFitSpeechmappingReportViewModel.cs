namespace Galmeria.Phoenix.GenieViews.AutoFitReport
{
	using System;
	using System.Linq;
	using Galmeria.Phoenix.ApplicationService.LoggingService;
	using Galmeria.Phoenix.BusinessLogic.AcousticsManager;
	using Galmeria.Phoenix.BusinessLogic.AutoFit;
	using Galmeria.Phoenix.BusinessLogic.ClientManager;
	using Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.AutoFit;
	using Galmeria.Phoenix.BusinessLogic.Office;
	using Galmeria.Phoenix.BusinessLogic.TrimmerManager;
	using Galmeria.Phoenix.Application.BusinessTierFacade;
	using Galmeria.Phoenix.CommonUI;
	using Galmeria.Phoenix.CommonUI.Support;
	using Galmeria.Phoenix.CommonUI.Support.AutoFit;
	using Galmeria.Phoenix.CommonUI.Support.FittingGraph;
	// using Galmeria.Phoenix.CommonUI.Support.Reports;
	using Galmeria.Phoenix.Composition;
	using Galmeria.Phoenix.GenieViews.Reports;
	using AutoFitPrintData = Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.AutoFitPrintData; // the print data 215's IAutoFitManager hands out

	/// <summary>
	/// Defines the view model for the AutoFit Speechmapping Report.
	/// </summary>
	[Export(typeof(AutoFitSpeechmappingReportViewModel), IsSingleton = false)]
	public class AutoFitSpeechmappingReportViewModel : AutoFitReportViewModelBase, ILoggable
	{
		/// <summary>
		/// Used as the sensor group name for every performance sensor this view model creates, so
		/// all timings from this report are grouped under the class name.
		/// </summary>
		private const string PerformanceSensorName = nameof(AutoFitSpeechmappingReportViewModel);
		/// <summary>
		/// May be null when no logger is supplied, because the constructor parameter is optional;
		/// the Logging property then returns null instead of throwing.
		/// </summary>
		private readonly Lazy<ILogging<AutoFitSpeechmappingReportViewModel>> logging;

		/// <summary>
		/// Gets the logging.
		/// </summary>
		public ILogging Logging => logging?.Value;

		/// <summary>
		/// Initializes a new instance of the <seealso cref="AutoFitSpeechmappingReportViewModel"/>
		/// </summary>
		/// <param name="viewModelSupport">The view model support</param>
		/// <param name="clientManager">The client manager</param>
		/// <param name="clinicalDataManager">The clinical data manager</param>
		/// <param name="instrumentSelectionManager">The instrument selection manager</param>
		/// <param name="sessionManager">The session manager</param>
		/// <param name="fittingSupport">The fitting support</param>
		/// <param name="temporarySessionManager">The temporary session manager</param>
		/// <param name="trimmerManager">The trimmer manager</param>
		/// <param name="acousticsManager">The acoustics manager</param>
		/// <param name="frequencyLoweringTrimmerHelper">The frequency lowering trimmer helper</param>
		/// <param name="autoFitManager">The autofit manager</param>
		/// <param name="sortingService">The sorting service</param>
		/// <param name="stringResolver">The string resolver</param>
		/// <param name="displayDateTimeProvider">The display date time provider</param>
		/// <param name="programInfoProvider">The program info provider</param>
		/// <param name="localControlsSupport">The local controls support</param>
		/// <param name="noiseSuppressionSupport">The noise suppression support</param>
		/// <param name="logging">The logging</param>
		[ImportingConstructor]
		public AutoFitSpeechmappingReportViewModel(
			IViewModelSupport viewModelSupport,
			Lazy<IOfficeClientManager> clientManager,
			Lazy<IClinicalDataManager> clinicalDataManager,
			Lazy<BusinessLogic.InstrumentSelectionManager.IInstrumentSelectionManager> instrumentSelectionManager,
			Lazy<IOfficeSessionManager> sessionManager,
			Lazy<IFittingSupport> fittingSupport,
			Lazy<ITemporarySessionManager> temporarySessionManager,
			Lazy<ITrimmerManager> trimmerManager,
			Lazy<IAcousticsManager> acousticsManager,
			Lazy<IFrequencyLoweringTrimmerHelper> frequencyLoweringTrimmerHelper,
			Lazy<BusinessLogic.ExternalMeasurementManager.AutoFit.IAutoFitManager> autoFitManager,
			Lazy<ISortingService> sortingService,
			Lazy<IPhoenixStringResolver> stringResolver,
			Lazy<IDisplayDateTimeProvider> displayDateTimeProvider,
			Lazy<IProgramInfoProvider> programInfoProvider,
			Lazy<CommonUI.Support.LocalControls.ILocalControlsSupport> localControlsSupport,
			Lazy<INoiseSuppressionSupport> noiseSuppressionSupport,
			[Instance(IsOptional = true)] Lazy<ILogging<AutoFitSpeechmappingReportViewModel>> logging = null
		)
			: base(
				viewModelSupport,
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
				noiseSuppressionSupport
			)
		{
			this.logging = logging;
		}

		/// <summary>
		///  Get RemProcedure for AutoFit Report. The Speechmapping Report uses the unguided speechmapping points.
		/// </summary>
		protected override RemProcedure RemProcedure => RemProcedure.UnGuided;

		/// <summary>
		/// Initializes the report and composes the data for each side that has AutoFit data.
		/// </summary>
		/// <param name="state">The state</param>
		/// <param name="locale">The locale</param>
		public override void Initialize(object state, string locale)
		{
			using (Sensor(nameof(Initialize)))
			{
				// The base initialization must run first, because PrintData, AidedMeasurement and
				// HasAutoFitData are read below and the factory is built from PrintData.
				base.Initialize(state, locale);

				//Contains logic for clinical information about S/M and list the frequencies that were judged loudness uncomfortable
				var siiFactory = new SiiPrintDataFactory(PrintData, CurrentCulture, locale);

				//FIT-114275 The boolean logic has been changed to fix when the report doesn't show (will show non-fitted, unilateral and bilateral cases)
				foreach (var side in new[] { StrictSide.Left, StrictSide.Right })
				{
					// A side without AutoFit data is skipped entirely, so a non-fitted or
					// unilateral fitting produces a report with only the sides that have data.
					if (this.HasAutoFitData.Value(side))
					{
						// Aided measurement items are added before the rationale item, so the
						// rationale row always appears after the measurement rows for that side.
						ComposeAidedMeasurementData(AidedMeasurement, locale, side);

						ComposeAutoFitRationale(locale, side);
						// One factory instance is shared by both sides; it is created once per
						// Initialize with the same print data, culture and locale.
						ComposeSiiGridData(siiFactory, side);
					}
				}
			}
		}

		/// <summary>
		/// Compose AutoFitRationale Data to AidedMeasurement.MeasurementData
		/// </summary>
		/// <param name="locale">The locale</param>
		/// <param name="side">The side</param>
		private void ComposeAutoFitRationale(string locale, StrictSide side)
		{
			var sidePrintData = PrintData.Value(side);

			// The graph name uses the same RemProcedure as this report (unguided), so the view
			// name matches the speechmapping measurement view for that side.
			GraphName autoFitGraph = new AutoFitGraphName(AutoFitStep.Speechmapping, side, RemProcedure, true);
			var viewName = autoFitGraph.View;
			var remFittingRationaleMeasurement = new AutoFitReportMeasurementData(viewName);
			var items = remFittingRationaleMeasurement.Items;

			items.Add(
				new UIDataItem
				{
					LabelKey = "String.AutoFitReport.Measurement.RemFittingRationale.Label",
					Locale = locale,

					// Only get the name for the rational as the description will be presented as a localized string and not the actual value that should not b localized
					DescriptionKey = ReportHelpers.HasAidedMeasurement(sidePrintData) && sidePrintData.AutoFitRationale?.Name != null
						? $"String.Common.Rationale.{sidePrintData.AutoFitRationale.Name}"
						: "String.Empty"
				}
			);

			// The rationale items are appended to the side's existing measurement data rather than
			// replacing it, so calling this twice for a side would add the row twice.
			AidedMeasurement.MeasurementData.Value(side).Items.AddRange(remFittingRationaleMeasurement.Items);
		}

		/// <summary>
		/// Compose SII Grid Data using SIIPrintDataFactory then assign to siiGridData
		/// </summary>
		/// <param name="siiFactory">The SIIPrintData Factory</param>
		/// <param name="side">The side to generate graph</param>
		private void ComposeSiiGridData(SiiPrintDataFactory siiFactory, StrictSide side)
		{
			var sidePrintData = siiFactory.Create(side);

			//FIT-114465 Unable to export SII-SMR if no frequency point is to be displayed
			if (sidePrintData.Items.Any())
			{
				// The grid is assigned only when there is at least one frequency point; a side
				// with an empty grid keeps whatever siiGridData held, so no empty SII grid is
				// exported.
				this.siiGridData.Assign(side, sidePrintData);
			}
		}

		private IDisposable Sensor(string name)
		{
			// Returned as IDisposable so the using block in the caller closes the sensor and
			// records the elapsed time even if composing throws.
			return this.Log().CreatePerformanceSensor(PerformanceSensorName, name);
		}

		/// <summary>
		/// A side counts as measured only when it has aided measurement data, which matches the
		/// check used for the rationale description.
		/// </summary>
		protected override Sideable<bool> HasMeasurements()
		{
			return new Sideable<bool>
			{
				Left = ReportHelpers.HasAidedMeasurement(PrintData.Left),
				Right = ReportHelpers.HasAidedMeasurement(PrintData.Right),
			};
		}
	}
}
