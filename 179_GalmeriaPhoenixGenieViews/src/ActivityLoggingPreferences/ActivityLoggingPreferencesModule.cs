/*
 * This module registers the activity logging preference view and keeps the HIPAA activity log flag
 * of the office logging data manager in step with the stored boolean preference. The flag is
 * pushed for the current fitting connection when the user flow reports ready. It is pushed again
 * whenever a preference change event names the ActivityLogging/ActivityLog path. Both handlers are
 * subscribed during initialization and run on the main thread.
 */
using System;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic.Office;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Preferences;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.GenieViews.ActivityLoggingPreferences
{
  [Export (
  	new Type[]
  	{
  		typeof (IPhoenixModule)
  	},
  	IsSingleton = true)]
  public class ActivityLoggingPreferencesModule :
  	Module, ILoggable
  {
    private readonly Lazy<IFittingSupport> fittingSupport;
    private readonly Lazy<IPreferenceManager> preferenceManager;
    private readonly Lazy<IOfficeLoggingDataManager> officeLoggingDataManager;
    // Logging is injected optionally, so this field and the Logging property may be null.
    private readonly Lazy<ILogging<ActivityLoggingPreferencesModule>> logging;
    public ILogging Logging
    { get { return logging?.Value; } }
    // This path identifies the boolean preference, and incoming change events are matched against
    // it with Equals.
    private readonly PreferencePath activityLoggingPath = new PreferencePath
    {
      Category = "ActivityLogging",
      Element = "ActivityLog"
    };
    [ImportingConstructor]
    public ActivityLoggingPreferencesModule (
      IModuleSupport moduleSupport,
      Lazy<IFittingSupport> fittingSupport,
      Lazy<IPreferenceManager> preferenceManager,
      Lazy<IOfficeLoggingDataManager> officeLoggingDataManager,
      [Instance (IsOptional = true)] Lazy<ILogging<ActivityLoggingPreferencesModule>> logging = null
      )
      : base (moduleSupport)
    {
      this.logging = logging;
      this.fittingSupport = fittingSupport;
      this.preferenceManager = preferenceManager;
      this.officeLoggingDataManager = officeLoggingDataManager;
    }

    public override void Initialize ()
    {
      RegisterViewFactory<ActivityLoggingPreferencesView, ActivityLoggingPreferencesViewModel> (nameof (ActivityLoggingPreferencesView), RegionNames.PreferencePanelRegion);

      SubscribeToEvent<UserFlowReadyEvent> (OnUserFlowReady, EventThread.MainThread);
      SubscribeToEvent<PreferenceChangedEvent>(OnPreferenceChanged, EventThread.MainThread);
    }

    private void OnPreferenceChanged(PreferenceChangedEvent e)
    {
        // Changes to any other preference path are ignored.
        if(activityLoggingPath.Equals(e.Path))
        {
          var preference = preferenceManager.Value.GetPreference<bool>(activityLoggingPath);
          officeLoggingDataManager.Value.SetHipaaActivityLogEnabled(fittingSupport.Value.Connection, preference);
        }
    }

    private void OnUserFlowReady (UserFlowReadyEvent e)
    {
      // The sensor is disposed when the using block ends, so its measurement spans the whole
      // handler.
      using (this.Log ().CreatePerformanceSensor ("EventHandler", nameof (UserFlowReadyEvent) + "+" + nameof (ActivityLoggingPreferencesModule)))
      {
        // Events that report the flow as not ready leave the log setting untouched.
        if (e.IsReady)
        {
          var preference = preferenceManager.Value.GetPreference<bool>(activityLoggingPath);
          officeLoggingDataManager.Value.SetHipaaActivityLogEnabled(fittingSupport.Value.Connection, preference);
        }
      }
    }
  }
}
