/*
 * Asks the in-situ audiometry manager to leave in-situ mode for one side of a session while a
 * guard shows a waiting dialog, and reports whether the exit succeeded.
 */
namespace Galmeria.Phoenix.CommonUI.Support.InSituAudiometry;

using BusinessLogic.InSituAudiometryManager;
using Composition;
using Galmeria.Phoenix.Application.BusinessTierFacade;

[Export(typeof(IInSituExitGuard), IsSingleton = false)]
public class InSituExitGuard : IInSituExitGuard
{
	private readonly DialogBasedEventGuard.Factory dialogBasedGuardFactory;
	private readonly IInSituAudiometryManager inSituAudiometryManager;

	[ImportingConstructor]
	public InSituExitGuard(DialogBasedEventGuard.Factory dialogBasedGuardFactory, IInSituAudiometryManager inSituAudiometryManager)
	{
		this.dialogBasedGuardFactory = dialogBasedGuardFactory;
		this.inSituAudiometryManager = inSituAudiometryManager;
	}

	public bool TryExitInSituMode(string fittingSessionId, StrictSide side, ExitInSituModeReason reason)
	{
		// The dialog closes on the first matching event for this session: a Stopped state gives
		// Success, an Error state or a connection error on this side gives Failed, and any
		// force-close event gives Unknown; only Success returns true.
		return this.dialogBasedGuardFactory()
			.ForAction(() => this.inSituAudiometryManager.ExitInSituMode(fittingSessionId, side, reason))
			.ShowDialog("ExitInSituModeEntertainmentView")
			.DismissOn<InSituAudiometryStateChangedEvent>(e => e.FittingSessionId == fittingSessionId && e.Status == InSituModeStatus.Stopped, GuardResult.Success)
			.DismissOn<InSituAudiometryStateChangedEvent>(e => e.FittingSessionId == fittingSessionId && e.Status == InSituModeStatus.Error, GuardResult.Failed)
			.DismissOn<ConnectionStatusChangedEvent>(e => e.FittingSessionId == fittingSessionId && e.ConnectionInfo.HasError(side), GuardResult.Failed)
			.DismissOn<ForceCloseEntertainmentEvent>(null, GuardResult.Unknown)
			.Run() == GuardResult.Success;
	}
}
