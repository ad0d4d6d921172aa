/*
 * Base for predicates that lock while navigation sits on a location that a derived class lists as
 * unsupported. The lock is computed from the navigation control's current organizer step, task and
 * panel. It is set on Initialize, recomputed on every SelectedPanelChangedEvent, and also exposed
 * through IsLockedImpl.
 */
using System;
using System.Linq;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.RemoteAssistance.ToggleLock.Predicates;

namespace Galmeria.Phoenix.CommonUI.Support.RemoteAssistance
{
  public abstract class UnsupportedToolsToggleLockPredicateBase : ToggleLockPredicateBase<NavigationChangedEvent>
  {
    private readonly Lazy<INavigationControl> navigationControl;
    private readonly Lazy<IEventAggregator> eventAggregator;

    protected abstract string[] StepsWhitelist { get; }
    protected abstract string[] TasksBlacklist { get; }
    protected abstract (string Task, string Panel)[] PanelsBlacklist { get; }

    public UnsupportedToolsToggleLockPredicateBase(Lazy<IEventAggregator> eventAggregator, Lazy<INavigationControl> navigationControl)
      : base(eventAggregator)
    {
      this.eventAggregator = eventAggregator;
      this.navigationControl = navigationControl;
    }

    public override void Initialize()
    {
      base.Initialize();
      eventAggregator.Value.Subscribe<SelectedPanelChangedEvent>(HandlePanelChange);
      IsLocked = IsLockedImpl;
    }

    private void HandlePanelChange(SelectedPanelChangedEvent e)
    {
      IsLocked = CheckForRemoteAssistanceLock();
    }

    protected override bool IsLockedImpl => CheckForRemoteAssistanceLock();

    private bool CheckForRemoteAssistanceLock()
    {
      // An empty whitelist puts no limit on steps, while a non-empty one locks every step it does
      // not list. Any single matching rule is enough to lock.
      if (StepsWhitelist.Any() && !StepsWhitelist.Contains(navigationControl.Value.OrganizerStep))
      {
        return true;
      }

      if (TasksBlacklist.Contains(navigationControl.Value.Task))
      {
        return true;
      }

      // Panels are blocked only as a task-and-panel pair, so the same panel under another task
      // stays unlocked.
      if (PanelsBlacklist.Any(x => x.Panel == navigationControl.Value.Panel && x.Task == navigationControl.Value.Task))
      {
        return true;
      }

      return false;
    }
  }
}
