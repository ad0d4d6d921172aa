/*
 * Holds the display strings and flags that describe one instrument for the quick-tools views, with
 * one instance built per instrument through the Factory delegate. The constructor and
 * UpdateInstrument go through the same sequence: store the key, derive HasInstrument, rebuild the
 * serial-number, name, receiver-serial and wire-length strings, then set the demo flag. Each
 * string builder reads the stored key and fills a resource format string. The builders marked
 * LanguageChangeAware take no arguments and depend only on that stored key.
 */
using System;
using System.Globalization;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.InstrumentSelectionManager;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;

namespace Galmeria.Phoenix.GenieViews.QuickTools;

[Export(typeof(QuickToolsSideData), IsSingleton = false)]
public class QuickToolsSideData : PhoenixLanguageAwareBase
{
	[ImportingFactory]
	public delegate QuickToolsSideData Factory(InstrumentKey instrumentKey);

	private readonly Lazy<IPhoenixStringResolver> stringResolver;

	public string InstrumentNameDisplayString
	{
		get
		{
			return base.GetBackingValue<string>("InstrumentNameDisplayString");
		}
		set
		{
			SetBackingValue(value, "InstrumentNameDisplayString");
		}
	}

	public string SerialNumberDisplayString
	{
		get
		{
			return base.GetBackingValue<string>("SerialNumberDisplayString");
		}
		set
		{
			SetBackingValue(value, "SerialNumberDisplayString");
		}
	}

	public string ReceiverSerialNumberDisplayString
	{
		get
		{
			return base.GetBackingValue<string>("ReceiverSerialNumberDisplayString");
		}
		set
		{
			SetBackingValue(value, "ReceiverSerialNumberDisplayString");
		}
	}

	public string WireLengthDisplayString
	{
		get
		{
			return base.GetBackingValue<string>("WireLengthDisplayString");
		}
		set
		{
			SetBackingValue(value, "WireLengthDisplayString");
		}
	}

	public bool HasInstrument
	{
		get
		{
			return base.GetBackingValue<bool>("HasInstrument");
		}
		set
		{
			SetBackingValue(value, "HasInstrument");
		}
	}

	public bool IsConnected
	{
		get
		{
			return base.GetBackingValue<bool>("IsConnected");
		}
		set
		{
			SetBackingValue(value, "IsConnected");
		}
	}

	public bool HasConnectionIssue
	{
		get
		{
			return base.GetBackingValue<bool>("HasConnectionIssue");
		}
		set
		{
			SetBackingValue(value, "HasConnectionIssue");
		}
	}

	public bool IsDemoFlexInstrument
	{
		get
		{
			return base.GetBackingValue<bool>("IsDemoFlexInstrument");
		}
		set
		{
			SetBackingValue(value, "IsDemoFlexInstrument");
		}
	}

	private InstrumentKey instrumentKey { get; set; }

	/// <summary>
	/// Resolved lazily; Value is touched only when a serial number is present.
	/// </summary>
	private Lazy<ISelectionSupport> selectionSupport { get; }

	[ImportingConstructor]
	public QuickToolsSideData(InstrumentKey instrumentKey, Lazy<ISelectionSupport> selectionSupport, Lazy<IPhoenixStringResolver> phoenixStringResolver)
	{
		this.selectionSupport = selectionSupport;
		stringResolver = phoenixStringResolver;
		// Runs the full refresh so the properties reflect the given key from the start.
		UpdateInstrument(instrumentKey);
	}

	public void UpdateInstrument(InstrumentKey key)
	{
		// Must be stored first, because every update method below reads this property rather than
		// a parameter.
		instrumentKey = key;
		HasInstrument = ((instrumentKey != null) ? true : false);
		UpdateSerialNumberDisplayString();
		UpdateInstrumentNameDisplayString();
		UpdateReceiverSerialNumberDisplayString();
		UpdateWireLengthDisplayString();
		// Comparing with true turns a null key into false.
		IsDemoFlexInstrument = instrumentKey?.IsDemoFlexInstrument == true;
	}

	[LanguageChangeAware]
	private void UpdateSerialNumberDisplayString()
	{
		UpdateSerialNumberDisplayString(instrumentKey);
	}

	private void UpdateSerialNumberDisplayString(InstrumentKey key)
	{
		// With a null key or an empty serial number there is no else branch, so the property keeps
		// its previous value. Switching to a key without a serial leaves the earlier instrument's
		// string in place.
		if (!string.IsNullOrEmpty(key?.SerialNumber))
		{
			string format = "String.QuickTools.SerialNumber.Format(SerialNumber)".GetString();
			// The raw serial goes through SerialNumberForDisplay before it fills the localized
			// format.
			SerialNumberDisplayString = string.Format(CultureInfo.CurrentUICulture, format, selectionSupport.Value.SerialNumberForDisplay(key.SerialNumber));
		}
	}

	[LanguageChangeAware]
	private void UpdateInstrumentNameDisplayString()
	{
		// A null key sets the name to null, while the receiver and wire-length strings fall back
		// to empty.
		InstrumentNameDisplayString = ((instrumentKey != null) ? new InstrumentNameHelper(stringResolver).GetLocalizedInstrumentName(instrumentKey) : null);
	}

	[LanguageChangeAware]
	private void UpdateReceiverSerialNumberDisplayString()
	{
		if ((object)instrumentKey?.SmartSpeakerModuleData != null)
		{
			string format = stringResolver.Value.GetString("String.QuickTools.SmartSpeakerModule.SerialNumber.Format(ReceiverSerialNumber)");
			// Formatted with CurrentUICulture, whereas the wire length uses CurrentCulture.
			ReceiverSerialNumberDisplayString = string.Format(CultureInfo.CurrentUICulture, format, instrumentKey.SmartSpeakerModuleData.SerialNumber);
		}
		else
		{
			ReceiverSerialNumberDisplayString = string.Empty;
		}
	}

	[LanguageChangeAware]
	private void UpdateWireLengthDisplayString()
	{
		if ((object)instrumentKey?.SmartSpeakerModuleData != null && instrumentKey.SmartSpeakerModuleData.WireLength != WireLength.Undefined) // the length of missing module data, as 198's print data gives it (NotFound -> Undefined)
		{
			string format = stringResolver.Value.GetString("String.QuickTools.SmartSpeakerModule.WireLength.Format(WireLength)");
			WireLengthDisplayString = string.Format(CultureInfo.CurrentCulture, format, instrumentKey.SmartSpeakerModuleData.WireLength.ToFriendlyString());
		}
		else
		{
			// Reached when module data is missing or the length is Undefined, so the view gets an
			// empty string rather than null.
			WireLengthDisplayString = string.Empty;
		}
	}
}
