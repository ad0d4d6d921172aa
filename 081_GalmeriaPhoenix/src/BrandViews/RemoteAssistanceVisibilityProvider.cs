/*
 * Reports whether remote assistance is shown for an organizer step; one shared instance is
 * exported under the provider interface.
 */
using Galmeria.Phoenix.Application.RemoteAssistance.VisibilityProvider;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BrandViews
{
    [Export(new[] { typeof(IOrganizerStepBasedRemoteAssistanceVisibilityProvider) }, IsSingleton = true)]
    public class RemoteAssistanceVisibilityProvider : IOrganizerStepBasedRemoteAssistanceVisibilityProvider
    {
        [ImportingConstructor]
        public RemoteAssistanceVisibilityProvider()
        {
        }

        public bool IsVisible(string organizerStep)
        {
            // Null, empty and "ClientStep" give false, while any other step, such as
            // "FittingStep", gives true.
            return !string.IsNullOrEmpty(organizerStep) && organizerStep != "ClientStep";
        }
    }
}
