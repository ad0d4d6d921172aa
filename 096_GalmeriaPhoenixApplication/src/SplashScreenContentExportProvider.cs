/*
 * Registers the splash window, splash screen and content in the DryIoc container with delegate
 * factories, each resolving its dependencies when first built.
 */
namespace Galmeria.Phoenix.Application;

using DryIoc;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.Composition;
using Galmeria.Phoenix.Application.SplashScreenBase;

/// <inheritdoc cref="ISplashScreenContent" />
public class SplashScreenContentExportProvider : IRegisterExports<IRegistrator>
{
    /// <inheritdoc />
    public void RegisterExports(IRegistrator registrator)
    {
        // Dependencies are resolved inside the delegates, so registering the window before the
        // content is fine.
        var factory = DelegateFactory.Of(r => new SplashScreenWindow(r.Resolve<ISplashScreenContent>()), Reuse.Singleton);
        registrator.Register(typeof(ISplashScreenWindow), factory);
        factory = DelegateFactory.Of(r => new SplashScreenBase.SplashScreen(r.Resolve<ISplashScreenSettingsStorage>(), r.Resolve<ISplashScreenWindow>()), Reuse.Transient);
        registrator.Register(typeof(ISplashScreen), factory);
        // Content is transient, but the singleton window keeps the instance it resolved on
        // creation.
        factory = DelegateFactory.Of(r => new SplashScreen.SplashScreenContent(r.Resolve<IPhoenixVersion>()), Reuse.Transient);
        registrator.Register(typeof(ISplashScreenContent), factory);
    }
}
