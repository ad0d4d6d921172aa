using DryIoc;
using Microsoft.Maui.Controls.Compatibility;
using Syrora.OneApp.Lib.UI.AppLifetime;
#if ANDROID
using Syrora.OneApp.Lib.UI.AppThemes;
#endif
using Syrora.OneApp.Lib.UI.Core;
using Syrora.OneApp.Lib.UI.Core.AppThemes;
using Syrora.OneApp.Lib.UI.Core.Services;
using Syrora.OneApp.Lib.UI.Notifications;
using Syrora.OneApp.Lib.UI.Navigation.Composition;
using Syrora.OneApp.Lib.UI.Translations;
using Syrora.OneApp.Lib.UI.Translations.Contracts;
using Syrora.OneApp.Lib.UI.VisualLayer.Controls;
#if ANDROID
using Syrora.OneApp.Lib.UI.VisualLayer.Controls.Handlers;
#endif
using Syrora.OneApp.Lib.UI.VisualLayer.DarkModeSupport;
using Syrora.OneApp.Lib.UI.VisualLayer.Page;
using Microsoft.Maui.Hosting;
using Microsoft.Maui.Handlers;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Hosting;
using Syrora.OneApp.Lib.AppMessaging.Contracts;
using Syrora.OneApp.Lib.AppMessaging.Contracts.Messages;
using Microsoft.Maui.Graphics;

namespace Syrora.OneApp.Lib.UI;

/// <summary>
/// Composition root for the UI library: DI registrations, effects, control handlers and brand
/// fonts, each wired through its own entry point.
/// </summary>
public static class UiComposition
{
    private static void RegisterPlatformDependencies(IRegistrator registrator)
    {
#if ANDROID
        registrator.RegisterMany<LocalNotificationService>(Reuse.Singleton);
#endif
        registrator.Register<ITextConverter, TextConverter>(Reuse.Singleton);
    }

    /// <summary>
    /// Configure the UI framework.
    /// </summary>
    /// <param name="registrator">The location where the UI framework dependencies are configured.</param>
    public static void Configure(IRegistrator registrator)
    {
        // Core and navigation registrations run first so that the registrations after them in this
        // method can depend on their services.
        UICoreComposition.Configure(registrator);
        NavigationComposition.Configure(registrator);
        RegisterPlatformDependencies(registrator);
        RegisterAppLifetime(registrator);
        registrator.Register<ILocalizer, Localizer>();
        registrator.Register<IThemeResourceIdentifierTransformer, ThemeResourceIdentifierTransformer>();
        registrator.Register<IAlertBarUiDescriptionMap, AlertBarUiDescriptionMap>(Reuse.Singleton);
#if ANDROID
        registrator.Register<IThemeUpdater, ThemeUpdater>();
#endif
    }

    /// <summary>
    /// Both borderless effects map to the same platform effect, so editors and entries get
    /// identical border removal.
    /// </summary>
    private static void ConfigurePlatformEffects(IEffectsBuilder effects)
    {
#if ANDROID
        effects.Add<EditorBorderlessEffect, EntryBorderlessPlatformEffect>();
        effects.Add<EntryBorderlessEffect, EntryBorderlessPlatformEffect>();
        effects.Add<EntryCursorColorEffect, EntryCursorColorPlatformEffect>();
        effects.Add<EntryNoUnderlineEffect, EntryNoUnderlinePlatformEffect>();
#endif
    }

    /// <summary>
    /// Configures the effects for the application
    /// </summary>
    public static void ConfigureEffects(IEffectsBuilder effects)
    {
        ConfigurePlatformEffects(effects);
    }

    private static void ConfigurePlatformHandlers(IMauiHandlersCollection handlers)
    {
#if ANDROID
        handlers.AddHandler<ManageableScrollView, ManageableScrollViewHandler>();
        handlers.AddHandler<ChatInputTextField, ChatTextInputFieldHandler>();
        // Registered by Type rather than generically, so every ContentPage uses this handler.
        handlers.AddHandler(typeof(ContentPage), typeof(ContentPageHandler));
#endif
    }

    /// <summary>
    /// Configures the handlers for the application
    /// </summary>
    public static void ConfigureHandlers(IMauiHandlersCollection handlers)
    {
        ConfigurePlatformHandlers(handlers);
    }

    /// <summary>
    /// Configure custom fonts for the application
    /// </summary>
    public static void ConfigureCustomFonts(IFontCollection fonts)
    {
        // File names must match font assets bundled with the app; no alias is given, so styles
        // refer to the file names.
        fonts.AddFont("BrandFont-Regular.ttf");
        fonts.AddFont("BrandFont-SemiBold.ttf");
        fonts.AddFont("BrandFont-Bold.ttf");
    }

    private static void RegisterAppLifetime(IRegistrator registrator)
    {
        // One singleton is exposed under both interfaces through mappings, so the sender and the
        // event source share a single instance and its state.
        registrator.Register<AppLifetimeEventsSender>(Reuse.Singleton);
        registrator.RegisterMapping<IAppLifetimeEventsSender, AppLifetimeEventsSender>();
        registrator.RegisterMapping<IAppLifetimeEventsSource, AppLifetimeEventsSender>();
        registrator.Register<IAppMessageSource<AppMessage>, AppSentToBackgroundMessageSource>();
    }
}
