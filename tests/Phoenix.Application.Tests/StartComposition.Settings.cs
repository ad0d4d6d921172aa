using System.Xml.Linq;
namespace Phoenix.Application.Tests;

public static partial class StartComposition
{
    /// <summary>
    /// The program's settings (103's App.config, shipped beside the program as its .dll.config), as the start reads them;
    /// then the settings a test points at its own stand-in or folder.
    /// </summary>
    public static void UseProgramSettings(params (string Key, string Value)[] overrides)
    {
        var configuration = System.Configuration.ConfigurationManager.OpenExeConfiguration(System.Configuration.ConfigurationUserLevel.None);
        var settings = XElement.Load(Path.Combine(AppContext.BaseDirectory, "Galmeria.Phoenix.Application.Bootstrapper.dll.config")).Element("appSettings")!.Elements("add")
            .Select(setting => ((string)setting.Attribute("key"), (string)setting.Attribute("value")));
        foreach (var (key, value) in settings.Concat(overrides))
        {
            configuration.AppSettings.Settings.Remove(key);
            configuration.AppSettings.Settings.Add(key, value);
        }
        configuration.Save(System.Configuration.ConfigurationSaveMode.Modified);
        System.Configuration.ConfigurationManager.RefreshSection("appSettings");
    }
}
