/*
 * Self-typed PhoenixEvent describing an audiogram for one office client: two flags for where it
 * came from, an optional FswAct value, and flags for whether the audiogram or ACT changed.
 */
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.BusinessLogic.Office;

namespace Galmeria.Phoenix.Application.BusinessTierFacade
{
  public class NewAudiogramAvailableEvent : PhoenixEvent<NewAudiogramAvailableEvent>
  {
    public OfficeClientId ClientId { get; set; }

    public bool IsFromOffice { get; set; }

    public bool IsFromStateMachine { get; set; }

    /// <summary>
    /// Nullable, so a missing value stays distinct from zero.
    /// </summary>
    public double? FswAct { get; set; }

    public bool AudiogramChanged { get; set; }

    public bool ActChanged { get; set; }
  }
}
