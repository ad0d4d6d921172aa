/*
 * Self-typed PhoenixEvent holding one expanded-or-collapsed flag and, unlike most events here, no
 * session id.
 */
using Galmeria.Phoenix.Application.ApplicationCore;

namespace Galmeria.Phoenix.Application.BusinessTierFacade
{
  public class AutoFitProbeGuideExpanderStateChangedEvent : PhoenixEvent<AutoFitProbeGuideExpanderStateChangedEvent>
  {
    public bool IsExpanded { get; set; }
  }
}
