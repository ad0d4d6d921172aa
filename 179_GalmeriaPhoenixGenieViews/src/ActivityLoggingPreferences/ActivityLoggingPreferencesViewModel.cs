/*
 * This view model is a resettable preference panel that loads its commands from the
 * ActivityLogging configuration section. It then drops the activity log command unless the
 * IsStandalone condition holds for the active fitting session.
 */
using System;
using System.Linq;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Preferences;
using Galmeria.Phoenix.Composition;
// using Galmeria.Phoenix.DomainModel.Engine.Session;

namespace Galmeria.Phoenix.GenieViews.ActivityLoggingPreferences
{
  [Export (
  	new Type[]
  	{
  		typeof (ActivityLoggingPreferencesViewModel)
  	}, 
  	IsSingleton = false)]
  public class ActivityLoggingPreferencesViewModel : ResettablePreferencePanelViewModel
  {
    const string ActivityLogCommandKey = "ActivityLog";

    [ImportingConstructor]
    public ActivityLoggingPreferencesViewModel (
      IViewModelSupport viewModelSupport,
      Lazy<IPreferenceManager> preferenceManager,
      Lazy<IPreferenceAssemblyRegistry> assemblyRegistry
    )
      : base (viewModelSupport, preferenceManager, assemblyRegistry)
    { }

    public override string HelpId
      => "Help.40_MenuPreferences_DataProtection_ActivityLogging";

    public override void Initialize ()
    {
      base.Initialize ();

      // Commands must be loaded before the removal check below, which inspects them.
      this.LoadPreferenceCommandsFromConfigurationFile ("ActivityLogging");

      // The command is removed only when it exists and the session is not standalone, and
      // otherwise the loaded commands stay as they are.
      if (!this.EvaluateCondition ("IsStandalone", ActiveFittingSessionId)
        && this.PreferenceCommands.ContainsKey (ActivityLogCommandKey))
      {

        // The key is found with a lookup first because removal takes the whole entry, not just the
        // key.
        var commandToRemove = this.PreferenceCommands.First (
            command => command.Key.Equals (ActivityLogCommandKey)
        );

        this.PreferenceCommands.Remove (commandToRemove);
      }
    }
  }
}
