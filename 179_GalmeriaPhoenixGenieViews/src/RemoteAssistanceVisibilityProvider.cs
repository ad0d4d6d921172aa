/*
 * Decides whether remote assistance is visible for an organizer step. It is visible for every
 * named step except the client step.
 */
using Galmeria.Phoenix.Application.RemoteAssistance.VisibilityProvider;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.GenieViews
{
  /// <inheritdoc cref="IOrganizerStepBasedRemoteAssistanceVisibilityProvider" />
  [Export(typeof(IOrganizerStepBasedRemoteAssistanceVisibilityProvider), IsSingleton = true)]
  public class RemoteAssistanceVisibilityProvider : IOrganizerStepBasedRemoteAssistanceVisibilityProvider
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="RemoteAssistanceVisibilityProvider" /> class
    /// </summary>
    [ImportingConstructor]
    public RemoteAssistanceVisibilityProvider()
    {
    }

    /// <inheritdoc cref="IOrganizerStepBasedRemoteAssistanceVisibilityProvider.IsVisible"/>
    public bool IsVisible(string organizerStep)
    {
      // A null or empty step gives false. "ClientStep" gives false, and any other non-empty name
      // gives true. The comparison is ordinal and case-sensitive.
      return !string.IsNullOrEmpty(organizerStep) && organizerStep != "ClientStep";
    }
  }
}
