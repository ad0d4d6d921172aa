namespace Galmeria.Phoenix.GenieViews.AutoFitReport;

using System;
using Galmeria.Phoenix.BusinessLogic;
// using Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.AutoFit;
using Galmeria.Phoenix.BusinessLogic.InstrumentSelectionManager;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;

/// <summary>
/// Creates instrument from keys strings
/// </summary>
internal class InstrumentKeyExtractor
{
	private readonly Lazy<IPhoenixStringResolver> stringResolver;
	private readonly Lazy<ISelectionSupport> selectionSupport;
	private readonly Lazy<IProgramInfoProvider> programInfoProvider;

	/// <summary>
	/// The Instrument Key Extractor Constructor
	/// </summary>
	/// <param name="stringResolver">The string Resolver</param>
	/// <param name="selectionSupport">The selection Support</param>
	/// <param name="programInfoProvider">The installed Program Info Provider</param>
	public InstrumentKeyExtractor(Lazy<IPhoenixStringResolver> stringResolver, Lazy<ISelectionSupport> selectionSupport, Lazy<IProgramInfoProvider> programInfoProvider)
	{
		this.stringResolver = stringResolver;
		this.selectionSupport = selectionSupport;
		this.programInfoProvider = programInfoProvider;
	}

	/// <summary>
	/// Create Instrument Data from key strings
	/// </summary>
	/// <param name="strictSide">The strict side</param>
	/// <param name="instrumentKey">The instrument key</param>
	/// <param name="printData">The Auto Fit printdata</param>
	/// <param name="locale">The locale</param>
	/// <returns>Hierarchical UI Data</returns>
	public HierarchicalUIData CreateInstrument(StrictSide strictSide, InstrumentKey instrumentKey, Sideable<AutoFitPrintData> printData, string locale)
	{
		var instrumentNameHelper = new InstrumentNameHelper(stringResolver);

		// Value(strictSide) selects this side's AutoFit print data; its Rationale and Program feed
		// the fitting rationale row.
		var sidePrintData = printData.Value(strictSide);

		// Power and MPO are left out of the printed name, while ID, payment, model and channels
		// are shown.
		var instrumentName = instrumentNameHelper.GetLocalizedInstrumentName(
			instrumentKey,
			locale,
			withBattery: false // the helper's flag names (family, style, fitting level shown; it has no power/MPO part); the battery has its own row below
		);

		var instrument = new HierarchicalUIData { Label = instrumentName };

		// Rows are added as serial number, battery, then fitting rationale; there is no receiver
		// serial number row on this path.
		InitializeSerialNumberData(instrumentKey, locale, instrument);
		InitializeBatteryData(instrumentKey, locale, instrument, instrumentNameHelper);
		InitializeFittingRationaleData(strictSide, locale, sidePrintData, instrument);

		return instrument;
	}

	private void InitializeFittingRationaleData(StrictSide strictSide, string locale, AutoFitPrintData sidePrintData, HierarchicalUIData instrument)
	{
		var rationale = new Rationale { Name = sidePrintData.Rationale };
		var programTemplate = new ProgramTemplate { Name = sidePrintData.Program };

		instrument.Items.Add(
			new UIDataItem
			{
				LabelKey = "String.AutoFitReport.InstrumentData.FittingRationale.Label",
				Locale = locale,
				Description = programInfoProvider.Value.GetProgramHeaderDisplayString(strictSide, ProgramSlot.Unknown, programTemplate, rationale, locale)
			}
		);
	}

	private void InitializeBatteryData(InstrumentKey instrumentKey, string locale, HierarchicalUIData instrument, InstrumentNameHelper instrumentNameHelper)
	{
		instrument.Items.Add(
			new UIDataItem
			{
				LabelKey = "String.ClientReport.InstrumentData.BatterySize.Label",
				Locale = locale,
				Description =
					!string.IsNullOrEmpty(BusinessLogic.HipcConfigurationExtensions.BatterySize(instrumentKey.InstrumentId))
						? instrumentNameHelper.GetNamePartValue(instrumentKey, InstrumentNameHelper.NamePart.Battery, locale)
						: stringResolver.Value.GetString("String.Common.BatterySize.NotPresent", locale)
			}
		);
	}

	private void InitializeSerialNumberData(InstrumentKey instrumentKey, string locale, HierarchicalUIData instrument)
	{
		instrument.Items.Add(
			new UIDataItem
			{
				LabelKey = "String.ClientReport.InstrumentData.SerialNumber.Label",
				Locale = locale,
				Description =
					!string.IsNullOrEmpty(instrumentKey.SerialNumber)
						? selectionSupport.Value.SerialNumberForDisplay(instrumentKey.SerialNumber)
						: stringResolver.Value.GetString("String.Common.SerialNumber.NotPresent", locale)
			}
		);
	}
}
