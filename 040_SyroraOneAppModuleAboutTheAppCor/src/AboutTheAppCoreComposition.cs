/*
 * Registers this module's facades and services with a DryIoc container. The three facades use
 * RegisterMany, so each can be resolved through the service types it implements. The event logger
 * is registered as an app-ready service.
 */
using DryIoc;
using Syrora.OneApp.Lib.InternalFramework.AppLifecycleServices;
using Syrora.OneApp.Module.AboutTheApp.Core.AppInfo;
using Syrora.OneApp.Module.AboutTheApp.Core.HelpAndSupport;
using Syrora.OneApp.Module.AboutTheApp.Core.HelpAndSupport.VideoInstructions;
using Syrora.OneApp.Module.AboutTheApp.Core.Notifications;

namespace Syrora.OneApp.Module.AboutTheApp.Core;

public static class AboutTheAppCoreComposition
{
    public static void Configure(IRegistrator registrator)
    {
        registrator.RegisterMany<HelpAndSupportFacade>();
        registrator.RegisterMany<AboutTheAppFacade>();
        registrator.RegisterMany<NotificationManagementFacade>();

        // Singleton reuse gives the container one logger instance, so its subscription field
        // belongs to that single object.
        registrator.Register<IAppReadyService, NotificationSettingsEventLogger>(Reuse.Singleton);
        registrator.Register<IVideoInstructionsFacade, VideoInstructionsFacade>();
    }
}
