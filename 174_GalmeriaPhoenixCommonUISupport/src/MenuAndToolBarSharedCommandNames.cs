/*
 * Holds the string ids of shared menu and toolbar commands. They are const, so they can be used in
 * switch cases and attribute arguments.
 */
namespace Galmeria.Phoenix.CommonUI.Support;

public static class MenuAndToolBarSharedCommandNames
{
    /// <summary>
    /// Every id below starts with this prefix, but each one spells it out in full, so editing
    /// ResourcePrefix alone leaves the ids unchanged.
    /// </summary>
    public const string ResourcePrefix = "MenuAndToolBar.";

    public const string About = "MenuAndToolBar.About";
    public const string BatteryProtectionMode = "MenuAndToolBar.BatteryProtectionMode";
    public const string Detect = "MenuAndToolBar.Detect";
    public const string Redo = "MenuAndToolBar.Redo";
    public const string UpdateCheck = "MenuAndToolBar.UpdateCheck";
    public const string CompanyWebsite = "MenuAndToolBar.CompanyWebsite";
    public const string TermsAndConditions = "MenuAndToolBar.TermsAndConditions";
    /// <summary>
    /// Some ids add further dotted segments after the prefix, for example the launch id and the two
    /// activity-log export ids.
    /// </summary>
    public const string HattoriLaunch = "MenuAndToolBar.Hattori.Launch";
    public const string ExportAllClientsActivityLog = "MenuAndToolBar.ExportActivityLog.ExportAll";
    public const string ExportSelectedClientsActivityLog = "MenuAndToolBar.ExportActivityLog.ExportSelected";
    public const string EditPreferences = "MenuAndToolBar.EditPreferences";
    public const string GeneralHelp = "MenuAndToolBar.GeneralHelp";
    public const string ImportClients = "MenuAndToolBar.ImportClients";
    public const string MuteLeft = "MenuAndToolBar.MuteLeft";
    public const string MuteRight = "MenuAndToolBar.MuteRight";
    public const string Undo = "MenuAndToolBar.Undo";
    public const string Exit = "MenuAndToolBar.Exit";
}
