/*
 * Adapts a callback that returns the main window into an IEnvironmentPlatform for the login
 * wrapper. The window is looked up each time a handle is requested, not when the adapter is
 * created. The resulting platform object reports no persistent token cache options.
 */
using System;
using System.Runtime.InteropServices;
using Galmeria.RemoteAssistance.IdentityClientInterface;

namespace Galmeria.RemoteAssistance.IdentityClient.Platforms.Windows;

[Obsolete(
    "This adapter does not initialize `PersistentTokenCacheOptions`. Create IEnvironmentPlatform object explicitly if you need persistent cache.")]
public class WindowToPlatformParametersAdapter : IWindowToPlatformParametersAdapter
{
    /// <summary>
    /// Holds the getter and invokes it on each request, so it always returns the window current at
    /// that moment.
    /// </summary>
    private class PlatformParameterProviderImpl : IEnvironmentPlatform
    {
        private readonly Func<object> mainWindowGetter;

        public PlatformParameterProviderImpl(Func<object> mainWindowGetter)
        {
            this.mainWindowGetter = mainWindowGetter;
        }

        public object GetParentWindowHandle()
        {
            return mainWindowGetter.Invoke();
        }

        /// <summary>
        /// Always null, so token caching configured through this object is not persisted.
        /// </summary>
        public PersistentTokenCacheOptions PersistentTokenCacheOptions => null;
    }

    public WindowToPlatformParametersAdapter()
    {
        // Fails at construction on any OS other than Windows.
        if (!RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
            throw new PlatformNotSupportedException("This class is intended to work only on Windows");
    }

    public IEnvironmentPlatform GetPlatformParametersProvider(Func<object> mainWindowGetter)
    {
        return new PlatformParameterProviderImpl(mainWindowGetter);
    }
}
