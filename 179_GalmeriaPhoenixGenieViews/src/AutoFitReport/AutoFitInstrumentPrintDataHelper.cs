namespace Galmeria.Phoenix.GenieViews.AutoFitReport;

using System;
using System.Collections.Generic;
using System.Linq;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.AcousticsManager;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using AcousticOption = Galmeria.Phoenix.BusinessLogic.AcousticsManager.AcousticOption; // 191's, as the acoustics manager hands them out
using AcousticType = Galmeria.Phoenix.BusinessLogic.AcousticsManager.AcousticType; // 191's, as the acoustics manager hands them out

/// <summary>
/// AutoFit Instrument Print Data Helper
/// </summary>
internal class AutoFitInstrumentPrintDataHelper
{
	private readonly Lazy<IPhoenixStringResolver> stringResolver;
	private readonly Lazy<IProgramInfoProvider> programInfoProvider;
	/// <summary>
	/// The Auto Fit Instrument Print Data Helper Constructor
	/// </summary>
	/// <param name="stringResolver">The string Resolver</param>
	/// <param name="programInfoProvider">The installed Program Info Provider</param>
	public AutoFitInstrumentPrintDataHelper(Lazy<IPhoenixStringResolver> stringResolver, Lazy<IProgramInfoProvider> programInfoProvider)
	{
		this.stringResolver = stringResolver;
		this.programInfoProvider = programInfoProvider;
	}

	/// <summary>
	/// Create Instrument data
	/// </summary>
	/// <param name="strictSide">The strict side</param>
	/// <param name="instrumentPrintData">The instrument print data</param>
	/// <param name="locale">The locale</param>
	/// <returns>Hierarchical UI Data</returns>
	public HierarchicalUIData CreateInstrument(StrictSide strictSide, InstrumentPrintData instrumentPrintData, string locale)
	{
		var instrumentNameHelper = new InstrumentNameHelper(stringResolver);
		var type = instrumentPrintData.FamilyName;
		var style = instrumentPrintData.Style;
		var fittingLevel = instrumentPrintData.FittingLevel;
		// The boolean argument is passed as true in every call here; the name is built from
		// family, style and fitting level only, not from an instrument key.
		var instrumentName = instrumentNameHelper.GetLocalizedInstrumentName(type, style, fittingLevel, locale, true);

		var instrument = new HierarchicalUIData { Label = instrumentName };

		InitializeSerialNumberData(instrumentPrintData.SerialNumber, locale, instrument);

		// The receiver serial number row is shown only for instruments that support the smart
		// speaker module; other instruments get no row at all, not a "not present" row.
		if (instrumentPrintData.IsSmartSpeakerModuleSupported)
		{
			InitializeReceiverSerialNumberData(instrumentPrintData.ReceiverSerialNumber, locale, instrument);
		}

		// Rows are added in a fixed order: serial number, optional receiver serial number,
		// battery, then fitting rationale, and the printed layout follows that order.
		InitializeBatteryData(instrumentPrintData.BatterySize, locale, instrument, instrumentNameHelper);
		InitializeFittingRationaleData(instrumentPrintData.FittingSoftwareRationale, instrumentPrintData.ProgramTemplateName, strictSide, locale, instrument);

		return instrument;
	}

	/// <summary>
	/// A null or empty battery string prints the localized "not present" text instead of asking the
	/// name helper for a battery name.
	/// </summary>
	private void InitializeBatteryData(string battery, string locale, HierarchicalUIData instrument, InstrumentNameHelper instrumentNameHelper)
	{
		instrument.Items.Add(
			new UIDataItem
			{
				LabelKey = "String.ClientReport.InstrumentData.BatterySize.Label",
				Locale = locale,
				Description =
					!string.IsNullOrEmpty(battery)
						? instrumentNameHelper.GetBatteryName(battery, locale)
						: stringResolver.Value.GetString("String.Common.BatterySize.NotPresent", locale)
			}
		);
	}

	/// <summary>
	/// The serial number is printed as given, with no display formatting, unlike the key-based
	/// extractor which formats it through the selection support.
	/// </summary>
	private void InitializeSerialNumberData(string serialNumber, string locale, HierarchicalUIData instrument)
	{
		instrument.Items.Add(
			new UIDataItem
			{
				LabelKey = "String.ClientReport.InstrumentData.SerialNumber.Label",
				Locale = locale,
				Description =
					!string.IsNullOrEmpty(serialNumber)
						? serialNumber
						: stringResolver.Value.GetString("String.Common.SerialNumber.NotPresent", locale)
			}
		);
	}

	private void InitializeReceiverSerialNumberData(string receiverSerialNumber, string locale, HierarchicalUIData instrument)
	{
		var receiverSerialNumberNotPresent = stringResolver.Value.GetString("String.Common.SmartSpeakerModule.SerialNumber.NotPresent", locale);
		var receiverSerialNumberOrNotPresent =
			string.IsNullOrEmpty(receiverSerialNumber)
				? receiverSerialNumberNotPresent
				: receiverSerialNumber;

		instrument.Items.Add(
			new UIDataItem
			{
				LabelKey = "String.ClientReport.InstrumentData.SmartSpeakerModule.SerialNumber.Label",
				Locale = locale,
				Description = receiverSerialNumberOrNotPresent
			}
		);
	}

	/// <summary>
	/// Rationale and program template are wrapped in placeholder objects that carry only the name,
	/// and ProgramSlot.Unknown is passed, so the header string depends only on side, names and
	/// locale.
	/// </summary>
	private void InitializeFittingRationaleData(string rationaleName, string programName, StrictSide strictSide, string locale, HierarchicalUIData instrument)
	{
		var rationale = new Rationale { Name = rationaleName };
		var programTemplate = new ProgramTemplate { Name = programName };

		instrument.Items.Add(
			new UIDataItem
			{
				LabelKey = "String.AutoFitReport.InstrumentData.FittingRationale.Label",
				Locale = locale,
				Description = programInfoProvider.Value.GetProgramHeaderDisplayString(strictSide, ProgramSlot.Unknown, programTemplate, rationale, locale)
			}
		);
	}

	/// <summary>
	/// Converts an array of acoustic properties into an array of acoustic options to display for an instrument in an autofit report.
	/// </summary>
	/// <param name="acousticProperties">The array of acoustic properties.</param>
	/// <returns>
	/// An array of acoustic options to display for an instrument in an autofit report;
	/// </returns>
	public static AcousticOption[] ToAcousticOptions(StringProperty[] acousticProperties)
	{
		// Only these four property names are printed; any other acoustic property is dropped. For
		// example, inputs named "HIPC.Vent" and "HIPC.Dome" yield one option, the vent.
		var printableAcousticTypes = new Dictionary<string, AcousticType>
		{
			{ "HIPC.Earpiece", AcousticType.Earpiece },
			{ "HIPC.Hook", AcousticType.Hook },
			{ "HIPC.Tubing", AcousticType.Tubing },
			{ "HIPC.Vent", AcousticType.Vent }
		};

		// Input order is kept, and duplicate names give duplicate options because the filter does
		// not remove them.
		return acousticProperties
			.Where(p => printableAcousticTypes.ContainsKey(p.Name))
			.Select(p => new AcousticOption { AcousticType = printableAcousticTypes[p.Name], Value = p.Value })
			.ToArray();
	}
}
