/*
 * Backs the data settings panel and turns log level preference changes into logging configuration.
 * Initialize loads commands from the "DataSettings" configuration section. While the panel is
 * subscribed, every PreferenceChangedEvent is checked on the main thread. When the log level path
 * is the one that changed, the stored value is read back and passed to the logging configuration
 * support.
 */
using System;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Preferences;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.GenieViews.DataSettingsPreferences
{
  [Export(typeof(DataSettingsPreferencesViewModel))]
  public class DataSettingsPreferencesViewModel : ResettablePreferencePanelViewModel
  {
    private readonly Lazy<ILoggingConfigurator> loggingConfigurator;
    /// <summary>
    /// This is the object that applies a new log level when the log level preference changes.
    /// </summary>
    private readonly ILoggingConfigurationSupport loggingConfigurationSupport;

    [ImportingConstructor]
    public DataSettingsPreferencesViewModel(Lazy<ILoggingConfigurator> loggingConfigurator,
                                            IViewModelSupport viewModelSupport,
                                            Lazy<IPreferenceManager> preferenceManager,
                                            Lazy<IPreferenceAssemblyRegistry> assemblyRegistry,
                                            ILoggingConfigurationSupport loggingConfigurationSupport)
      : base(viewModelSupport, preferenceManager, assemblyRegistry)
    {
      this.loggingConfigurator = loggingConfigurator;
      this.loggingConfigurationSupport = loggingConfigurationSupport;
    }

    #region Contextual help
    public override string HelpId
    {
      get { return "Help.41_MenuPreferences_DataSettings"; }
    }
    #endregion

    public override void Initialize()
    {
      base.Initialize();
      // Commands are loaded here after base.Initialize rather than in AddCommands.
      LoadPreferenceCommandsFromConfigurationFile("DataSettings");
    }

    #region Events
    protected override void SubscribeToEvents()
    {
      base.SubscribeToEvents();

      // The handler runs on the main thread and sees changes to every preference, not only those
      // on this panel.
      SubscribeToEvent<PreferenceChangedEvent>(OnPreferenceChanged, EventThread.MainThread);
    }

    protected override void UnsubscribeFromEvents()
    {
      base.UnsubscribeFromEvents();

      // This mirrors the subscription so the handler stops firing once the base class
      // unsubscribes.
      UnsubscribeFromEvent<PreferenceChangedEvent>(OnPreferenceChanged);
    }
    #endregion Events

    private void OnPreferenceChanged(PreferenceChangedEvent e)
    {
      // The path is rebuilt on each event. Only Category "DataSettings", Context "Standard" and
      // Element "LogLevel" match, and any other changed path is ignored.
      PreferencePath logLevelPath = new PreferencePath
      {
        Category = "DataSettings",
        Context = "Standard",
        Element = "LogLevel"
      };

      if (e.Path.Equals(logLevelPath))
      {
        // The value comes from the preference manager as a LogLevel, not from the event, so the
        // newly stored setting is what gets applied.
        loggingConfigurationSupport.SetLoggingConfiguration(PreferenceManager.GetPreference<LogLevel>(logLevelPath));
      }
    }
  }
}
