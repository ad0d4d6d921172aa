namespace Galmeria.Phoenix.GenieViews.MenuAndToolBarCommands;

/// <summary>
/// Centralized location of MenteAndToolBarCommand command names.  The naming
/// structure for these commands is: [GenieViews]/[GenieViews.Commands]/MenuAndToolBarCommands/{0},
/// where {0} represents the command name.
/// </summary>
public static class MenuAndToolBarCommandNames
{
    private const string ResourcePrefix = "MenuAndToolBar.";

    /// <summary>
    /// Represents <see cref="IMenuAndToolBarCommands.CalculatePrescribedSettingsCommand"/>
    /// </summary>
    public const string CalculatePrescribedSettings = ResourcePrefix + nameof(CalculatePrescribedSettings);

    /// <summary>
    /// Represents <see cref="IMenuAndToolBarCommands.ColoringBooksCommand"/>
    /// </summary>
    public const string ColoringBooks = ResourcePrefix + nameof(ColoringBooks);

    /// <summary>
    /// Represents <see cref="IMenuAndToolBarCommands.ConnectCommand"/>
    /// </summary>
    public const string Connect = ResourcePrefix + nameof(Connect);

    /// <summary>
    /// Represents <see cref="IMenuAndToolBarCommands.DemoFlexCommand"/>
    /// </summary>
    public const string DemoFlex = ResourcePrefix + nameof(DemoFlex);

    /// <summary>
    /// Represents <see cref="IMenuAndToolBarCommands.DisconnectCommand"/>
    /// </summary>
    public const string Disconnect = ResourcePrefix + nameof(Disconnect);

    /// <summary>
    /// Represents <see cref="IMenuAndToolBarCommands.EndSessionCommand"/>
    /// </summary>
    public const string EndSession = ResourcePrefix + nameof(EndSession);

    /// <summary>
    /// Represents <see cref="IMenuAndToolBarCommands.EndSessionStandaloneCommand"/>
    /// </summary>
    public const string EndSessionStandalone = ResourcePrefix + nameof(EndSessionStandalone);

    /// <summary>
    /// Represents <see cref="IMenuAndToolBarCommands.ExportAllClientsCommand"/>
    /// </summary>
    public const string ExportAllClients = ResourcePrefix + @"ExportClients.ExportAll";

    /// <summary>
    /// Represents <see cref="IMenuAndToolBarCommands.ExportSelectedClientCommand"/>
    /// </summary>
    public const string ExportSelectedClients = ResourcePrefix + @"ExportClients.ExportSelected";

    /// <summary>
    /// Represents <see cref="IMenuAndToolBarCommands.HattoriForceLaunchCommand"/>
    /// </summary>
    public const string HattoriForceLaunch = ResourcePrefix + @"Hattori.ForceLaunch";

    /// <summary>
    /// Represents <see cref="IMenuAndToolBarCommands.HelpCommand"/>
    /// </summary>
    public const string Help = ResourcePrefix + @"ContextHelp";

    /// <summary>
    /// Represents <see cref="IMenuAndToolBarCommands.InstructionsForUseCommand"/>
    /// </summary>
    public const string InstructionsForUse = ResourcePrefix + @"InstructionsForUse";

    /// <summary>
    /// Represents <see cref="IMenuAndToolBarCommands.LinkEndUserCommand"/>
    /// </summary>
    public const string LinkEndUser = ResourcePrefix + nameof(LinkEndUser);

    /// <summary>
    /// Represents <see cref="IMenuAndToolBarCommands.LogInCommand"/>
    /// </summary>
    public const string LogIn = ResourcePrefix + nameof(LogIn);

    /// <summary>
    /// Represents <see cref="IMenuAndToolBarCommands.NotificationCenterCommand"/>
    /// </summary>
    public const string NotificationCenter = ResourcePrefix + nameof(NotificationCenter);

    /// <summary>
    /// Represents <see cref="IMenuAndToolBarCommands.OnlineRemoteAssistanceCommand"/>
    /// </summary>
    public const string OnlineRemoteAssistance = ResourcePrefix + nameof(OnlineRemoteAssistance);

    /// <summary>
    /// Represents <see cref="IMenuAndToolBarCommands.PediatricSettingsCommand"/>
    /// </summary>
    public const string PediatricSettings = ResourcePrefix + @"PediatricPanel";

    /// <summary>
    /// Represents <see cref="IMenuAndToolBarCommands.PrintFromEndFittingCommand"/>>
    /// </summary>
    public const string PrintFromEndFitting = ResourcePrefix + nameof(PrintFromEndFitting);

    /// <summary>
    /// Represents <see cref="IMenuAndToolBarCommands.PrintFromMenuCommand"/>>
    /// </summary>
    public const string PrintFromMenu = ResourcePrefix + nameof(PrintFromMenu);

    /// <summary>
    /// Represents <see cref="IMenuAndToolBarCommands.PrintFromToolbarCommand"/>>
    /// </summary>
    public const string PrintFromToolbar = ResourcePrefix + nameof(PrintFromToolbar);

    /// <summary>
    /// Represents <see cref="IMenuAndToolBarCommands.ProductInformationCommand"/>>
    /// </summary>
    public const string ProductInformation = ResourcePrefix + nameof(ProductInformation);

    /// <summary>
    /// Represents <see cref="IMenuAndToolBarCommands.ProductSupportCommand"/>>
    /// </summary>
    public const string ProductSupport = ResourcePrefix + nameof(ProductSupport);

    /// <summary>
    /// Represents <see cref="IMenuAndToolBarCommands.RemoveAutoFitResultsCommand"/>
    /// </summary>
    public const string RemoveAutoFitResults = ResourcePrefix + nameof(RemoveAutoFitResults);

    /// <summary>
    /// Represents <see cref="IMenuAndToolBarCommands.ResourceCenterCommand"/>
    /// </summary>
    public const string ResourceCenter = ResourcePrefix + nameof(ResourceCenter);

    /// <summary>
    /// Represents <see cref="IMenuAndToolBarCommands.SaveCommand"/>
    /// </summary>
    public const string Save = ResourcePrefix + nameof(Save);

    /// <summary>
    /// Represents <see cref="IMenuAndToolBarCommands.SaveSupportFileCommand"/>
    /// </summary>
    public const string SaveSupportFile = ResourcePrefix + nameof(SaveSupportFile);

    /// <summary>
    /// Represents <see cref="IMenuAndToolBarCommands.ShowLoggedInUserInfoCommand"/>
    /// </summary>
    public const string ShowLoggedInUserInfo = ResourcePrefix + nameof(ShowLoggedInUserInfo);

    /// <summary>
    /// Represents <see cref="IMenuAndToolBarCommands.TechnicalMeasurementsCommand"/>
    /// </summary>
    public const string TechnicalMeasurements = ResourcePrefix + nameof(TechnicalMeasurements);

    /// <summary>
    /// Represents <see cref="IMenuAndToolBarCommands.TransferSettingsS2TCommand"/>
    /// </summary>
    public const string TransferSettingsS2T = ResourcePrefix + @"TransferSettings.S2T";
}
