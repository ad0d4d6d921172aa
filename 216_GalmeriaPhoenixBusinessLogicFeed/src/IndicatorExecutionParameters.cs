/*
 * Gathers the inputs for a feedback indication on one session side from the live instrument
 * connection and the active program's trimmer values. GetParameters first requires a connected
 * instrument on that side, then collects five readings through private helpers. A helper returns
 * null when it cannot find the session or connection, and any null reading makes GetParameters
 * return null. The dependencies are lazy, so the storages and trimmer engine are only resolved on
 * first use.
 */
using System;
using System.Linq;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.SessionStorage;
using Galmeria.Phoenix.BusinessLogic.TrimmerEngine;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.FeedbackIndicatorManager;

#region

#endregion

/// <summary>
/// Exported as a singleton, so one instance and its lazy dependencies serve all sessions.
/// </summary>
[Export(typeof(IIndicatorExecutionParameters), IsSingleton = true)]
internal class IndicatorExecutionParameters : IIndicatorExecutionParameters
{
	private Lazy<ISessionStorage> SessionStorage { get; set; }
	private Lazy<IMediumConnectionStorage> MediumConnectionStorage { get; set; }
	private Lazy<ITrimmerEngine> TrimmerEngine { get; set; }

	[ImportingConstructor]
	public IndicatorExecutionParameters(Lazy<ISessionStorage> sessionStorage, Lazy<IMediumConnectionStorage> mediumConnectionStorage, Lazy<ITrimmerEngine> trimmerEngine)
	{
		SessionStorage = sessionStorage;
		MediumConnectionStorage = mediumConnectionStorage;
		TrimmerEngine = trimmerEngine;
	}

	/// <summary>
	/// Returns null rather than partial parameters. For example, a side that is present but not
	/// Connected, or a session removed between helper lookups, yields null. IsMuted is true when
	/// either the instrument or the tinnitus microphone is muted.
	/// </summary>
	public IndicatorParameters GetParameters(string fittingSessionId, StrictSide strictSide)
	{
		if (!MediumConnectionStorage.Value.TryFindMediumConnectionForRead(fittingSessionId, out var mediumConnection))
		{
			return null;
		}

		// HasSide is checked first, so Value(strictSide) is only read for a side the connection
		// holds.
		if (!mediumConnection.ConnectionState.HasSide(strictSide) ||
			mediumConnection.ConnectionState.Value(strictSide).ConnectionStatus != InstrumentConnectionStatus.Connected)
		{
			return null;
		}

		var muteState = HiInSessionIsMuted(fittingSessionId, strictSide);
		var tinnitusMicMuted = IsTinnitusMicMuted(fittingSessionId);
		var shieldOn = IsFeedbackShieldOn(fittingSessionId, strictSide);
		var gainLimitOff = IsGainLimitOff(fittingSessionId, strictSide);
		var anyMeasured = HasFeedbackMeasurement(fittingSessionId, strictSide);
		if (!muteState.HasValue ||
			!tinnitusMicMuted.HasValue ||
			!shieldOn.HasValue ||
			!gainLimitOff.HasValue ||
			!anyMeasured.HasValue)
		{
			return null;
		}

		return new IndicatorParameters
		{
			IsMuted = muteState.Value || tinnitusMicMuted.Value,
			FeedbackShieldOn = shieldOn.Value,
			GainLimitOff = gainLimitOff.Value,
			HasFeedbackMeasurement = anyMeasured.Value
		};
	}

	/// <summary>
	/// True unless the side's AntiFeedbackFMSwitch trimmer in the active program is missing or
	/// reads exactly "Off"; any other value counts as on. SingleOrDefault throws if more than one
	/// trimmer matches the side.
	/// </summary>
	private bool? IsFeedbackShieldOn(string fittingSessionId, StrictSide strictSide)
	{
		var session = SessionStorage.Value.GetSessionForRead(fittingSessionId);
		if (session == null)
		{
			return null;
		}

		var programSlot = session.FittingControlState.ActiveProgram.ToProgramSlot();
		var trimmerLocatorString = $@"SystemPart=HearingInstrument\ProgramSlot={programSlot.ToLocatorName()}\Unit=AntiFeedback\Name=AntiFeedbackFMSwitch";
		var trimmerParameter = new TrimmerParameter(session);

		var locators = TrimmerEngine.Value.QueryTrimmerLocator(trimmerParameter, new[] { trimmerLocatorString });
		var trimmer = TrimmerEngine.Value.GetTrimmers(trimmerParameter, locators).SingleOrDefault(t => t.Locator.Side == strictSide);
		return trimmer != null && trimmer.Value != "Off";
	}

	/// <summary>
	/// True only when the side's trimmer reads exactly "GainLimitOff". A missing trimmer or any
	/// other value gives false, and null comes only from a missing session.
	/// </summary>
	private bool? IsGainLimitOff(string fittingSessionId, StrictSide strictSide)
	{
		var session = SessionStorage.Value.GetSessionForRead(fittingSessionId);
		if (session == null)
		{
			return null;
		}

		var programSlot = session.FittingControlState.ActiveProgram.ToProgramSlot();
		var trimmerLocatorString = $@"SystemPart=HearingInstrument\ProgramSlot={programSlot.ToLocatorName()}\Unit=AntiFeedback\Name=AntiFeedbackLimitGainMode";
		var trimmerParameter = new TrimmerParameter(session);

		var locators = TrimmerEngine.Value.QueryTrimmerLocator(trimmerParameter, new[] { trimmerLocatorString });
		var trimmer = TrimmerEngine.Value.GetTrimmers(trimmerParameter, locators).SingleOrDefault(t => t.Locator.Side == strictSide);
		return trimmer != null && trimmer.Value == "GainLimitOff";
	}

	/// <summary>
	/// Reads a whole-system trimmer, so no side filter is applied. A missing trimmer or any value
	/// other than "On" gives false.
	/// </summary>
	private bool? IsTinnitusMicMuted(string fittingSessionId)
	{
		var session = SessionStorage.Value.GetSessionForRead(fittingSessionId);
		if (session == null)
		{
			return null;
		}

		var programSlot = session.FittingControlState.ActiveProgram.ToProgramSlot();
		var trimmerLocatorString = $@"SystemPart=WholeSystem\ProgramSlot={programSlot.ToLocatorName()}\Unit=Tinnitus\Name=MuteMicrophone";
		var trimmerParameter = new TrimmerParameter(session);

		var locators = TrimmerEngine.Value.QueryTrimmerLocator(trimmerParameter, new[] { trimmerLocatorString });
		var trimmer = TrimmerEngine.Value.GetTrimmers(trimmerParameter, locators).SingleOrDefault();

		return trimmer?.Value == "On";
	}

	/// <summary>
	/// Does not check HasSide; a null state for the side is treated as not muted.
	/// </summary>
	private bool? HiInSessionIsMuted(string fittingSessionId, StrictSide strictSide)
	{
		if (!MediumConnectionStorage.Value.TryFindMediumConnectionForRead(fittingSessionId, out var mediumConnection))
		{
			return null;
		}

		var connectionState = mediumConnection.ConnectionState.Value(strictSide);
		return connectionState?.IsMuted ?? false;
	}

	/// <summary>
	/// Builds the locator directly instead of querying by string. Returns true only when the side's
	/// LimitSource trimmer reads "Measured".
	/// </summary>
	private bool? HasFeedbackMeasurement(string fittingSessionId, StrictSide side)
	{
		var session = SessionStorage.Value.GetSessionForRead(fittingSessionId);
		if (session == null)
		{
			return null;
		}
		var trimmerParameter = new TrimmerParameter(session);
		var programSlot = session.FittingControlState.ActiveProgram.ToProgramSlot();
		var locator = new TrimmerLocator(SystemPart.HearingInstrument, side, programSlot, "AntiFeedback", "LimitSource");
		var trimmer = TrimmerEngine.Value.GetTrimmers(trimmerParameter, [locator]).SingleOrDefault();
		return trimmer?.Value == "Measured";
	}
}
