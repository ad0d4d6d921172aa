/*
 * Self-typed PhoenixEvent wrapping one FittingContext, which can be passed to the constructor or
 * set afterwards.
 */
using Galmeria.Phoenix.Application.ApplicationCore;

namespace Galmeria.Phoenix.Application.BusinessTierFacade
{
  public class FittingContextChangedEvent : PhoenixEvent<FittingContextChangedEvent>
  {
    /// <summary>
    /// Leaves Context null until a caller assigns it.
    /// </summary>
    public FittingContextChangedEvent()
    {
    }

    public FittingContextChangedEvent(FittingContext context)
    {
      Context = context;
    }

    public FittingContext Context { get; set; }
  }
}
