/*
 * Builds an IEnvironmentPlatform from a delegate that returns the main window.
 */
using System;

namespace Galmeria.RemoteAssistance.IdentityClientInterface
{
    public interface IWindowToPlatformParametersAdapter
    {
        IEnvironmentPlatform GetPlatformParametersProvider(Func<object> mainWindowGetter);
    }
}
