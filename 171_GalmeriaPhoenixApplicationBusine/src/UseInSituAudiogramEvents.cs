/*
 * Groups four self-typed PhoenixEvents tied to a fitting session. The removed and state-changed
 * events also name a StrictSide, and the state-changed event adds an InSituModeStatus. The cleared
 * and setting-changed events carry only the session id.
 */
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.BusinessLogic.InSituAudiometryManager;

namespace Galmeria.Phoenix.Application.BusinessTierFacade
{
  public class InSituAudiogramRemovedEvent : PhoenixEvent<InSituAudiogramRemovedEvent>
  {
    public string FittingSessionId { get; set; }

    public StrictSide Side { get; set; }
  }

  /// <summary>
  /// Unlike InSituAudiogramRemovedEvent, this event also carries the new status for the side.
  /// </summary>
  public class InSituAudiometryStateChangedEvent : PhoenixEvent<InSituAudiometryStateChangedEvent>
  {
    public string FittingSessionId { get; set; }

    public StrictSide Side { get; set; }

    public InSituModeStatus Status { get; set; }
  }

  public class UseInSituAudiogramClearedEvent : PhoenixEvent<UseInSituAudiogramClearedEvent>
  {
    public string FittingSessionId { get; set; }
  }

  public class UseInSituAudiogramSettingChangedEvent : PhoenixEvent<UseInSituAudiogramSettingChangedEvent>
  {
    public string FittingSessionId { get; set; }
  }
}
