/*
 * Carries the locale, two fitting session ids and the section switches that decide what a client
 * report shows.
 */
namespace Galmeria.Phoenix.GenieViews.ClientReport;

public class ClientReportInput(string locale, string activeFittingSessionId, string fittingSessionId)
{
	public string Locale { get; } = locale;
	public string ActiveFittingSessionId { get; } = activeFittingSessionId;
	public string FittingSessionId { get; } = fittingSessionId;
	/// <summary>
	/// The seven flags from here down default to true, so a new input shows those sections until a
	/// caller clears them; the last five default to false.
	/// </summary>
	public bool ShowBasicProgramInfo { get; set; } = true;
	public bool ShowNumbers { get; set; } = true;
	public bool ShowGraphs { get; set; } = true;
	public bool ShowPersonalizationData { get; set; } = true;
	public bool ShowAdaptationManagerStep { get; set; } = true;
	public bool ShowFittingLevel { get; set; } = true;
	public bool ShowRealEarData { get; set; } = true;
	public bool ShowOSPL90 { get; set; }
	public bool ShowMpoAsRelative { get; set; }
	public bool IsTransferSettingsReport { get; set; }
	public bool SupportCros { get; set; }
	public bool ShowAct { get; set; }
}
