using Prism;

using System;
using System.Linq;

using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.CommonUI.Support.Verifit;

namespace Galmeria.Phoenix.GenieViews.Verifit;

/// <summary>
/// Base for one guided Verifit step. It keeps a temporary session holding a copy of the fitting
/// while a measurement runs, restores that copy when a measurement is stopped or the connection is
/// lost, and keeps the copy's data when the measurement completes.
/// </summary>
public abstract class VerifitStepViewModelBase : PhoenixViewModelBase, IActiveAware, IWasActiveAware
{
  private readonly Lazy<IVerifitStateManager> stateManager;
  private readonly Lazy<ITemporarySessionManager> temporarySessionManager;

  protected abstract string FloatingGraphName
  {
    get;
  }

  /// <summary>
  /// VM for dealing with the fitting related stuff. To enable the usage of the VM for both First and
  /// Final fit have the fitting session inside this VM.
  /// </summary>
  protected Lazy<IFittingSupport> FittingSupport
  {
    get;
  }

  /// <summary>
  /// Interface for functionality shared between Verifit steps.
  /// </summary>
  protected Lazy<IVerifitSupport> VerifitSupport
  {
    get;
  }

  protected Lazy<ISelectionSupport> SelectionSupport
  {
    get;
  }

#pragma warning disable CS0067 // Unused event fired from other places.
  public event EventHandler IsActiveChanged = (a, b) => { };
#pragma warning restore CS0067 // Unused event fired from other places.

  /// <summary>
  /// The ctor of base class. Note, this has to be created "per dependant" and cannot be a singleton.
  /// This also means that it is somewhat important to construct the IControlSetViewModel and related
  /// VMs before starting measurement.
  /// </summary>
  protected VerifitStepViewModelBase(
    Lazy<IVerifitStateManager> stateManager,
    Lazy<ITemporarySessionManager> temporarySessionManager,
    IViewModelSupport viewModelSupport,
    Lazy<ISelectionSupport> selectionSupport,
    Lazy<IFittingSupport> fittingSupport,
    Lazy<IVerifitSupport> verifitSupport
    )
    : base(viewModelSupport)
  {
    this.stateManager = stateManager;
    this.temporarySessionManager = temporarySessionManager;

    FittingSupport = fittingSupport;
    VerifitSupport = verifitSupport;
    SelectionSupport = selectionSupport;
  }

  protected TemporarySessionId MeasurementSessionId
  {
    get;
    set;
  }

  /// <summary>
  /// Gets or sets a value indicating whether the measurement was started at least once.
  /// </summary>
  public bool WasActivated
  {
    get;
    set;
  }

  protected override void SubscribeToEvents()
  {
    base.SubscribeToEvents();

    // observe measurement states
    this.SubscribeToEvent<MeasurementStateChangedEvent>(OnMeasurementStateChanged, EventThread.UIThread);

    // observe connection lost events
    this.SubscribeToEvent<DeviceConnectionLostEvent>(OnDeviceConnectionLost, EventThread.UIThread);
  }

  protected override void UnsubscribeFromEvents()
  {
    base.UnsubscribeFromEvents();

    UnsubscribeFromEvent<MeasurementStateChangedEvent>(OnMeasurementStateChanged);
    UnsubscribeFromEvent<DeviceConnectionLostEvent>(OnDeviceConnectionLost);
  }

  /// <summary>
  /// Ends the measurement session.
  /// </summary>
  protected void EndMeasurementSession(bool restoreTemporarySession)
  {
    // Nothing to close when no session was started or it has already ended. The stop command still
    // runs in both cases.
    if (MeasurementSessionId != null)
    {
      if (restoreTemporarySession)
      {
        // copy and close the temporary session.
        temporarySessionManager.Value.CopyData(MeasurementSessionId.SessionId, FittingSupport.Value.SessionId);
        stateManager.Value.SetSidesToApply(Array.Empty<StrictSide>());
      }

      temporarySessionManager.Value.CloseTemporarySession(MeasurementSessionId);
      // Cleared so a second end call, for example a stop event after connection loss, does not
      // copy or close the session twice.
      MeasurementSessionId = null;
    }

    GetCommand("StopMeasurementVerifit")
      .Execute(null);
  }

  private void OnMeasurementStateChanged(MeasurementStateChangedEvent e)
  {
    // If we are not handling a measurement on the current session return.
    if (e.FittingSessionId == FittingSupport.Value.SessionId)
    {
      switch (e.MeasurementState)
      {
        case RemMeasurementState.EqualizationStarted:
          OnEqualizationStarted();
          break;

        case RemMeasurementState.EqualizationFinished:
          OnEqualizationFinished();
          break;

        case RemMeasurementState.MeasurementStarted:
          OnMeasurementStarted();
          break;

        case RemMeasurementState.MeasurementSuccessful:
        {
          // Merges the newly measured sides into the existing set without duplicates. For example,
          // existing {Left} plus event {Left, Right} gives {Left, Right}.
          var sidesWithResult = stateManager.Value.State.SidesToApply.ToList();
          foreach (var side in e.Sides)
          {
            if (!sidesWithResult.Contains(side))
            {
              sidesWithResult.Add(side);
            }
          }

          stateManager.Value.SetSidesToApply(sidesWithResult);
        }
          break;

        case RemMeasurementState.MeasurementStopped:
          // Stopping of measurement is identical to connection lost.
          EndMeasurementSession(true);
          OnMeasurementStopped();
          break;

        case RemMeasurementState.MeasurementCompleted:
          // restore session data
          EndMeasurementSession(false);
          OnMeasurementCompleted();
          break;

        case RemMeasurementState.Stopped:
        case RemMeasurementState.Creating:
        case RemMeasurementState.MeasurementStarting:
        default:
          break;
      }
    }
  }

  private void OnDeviceConnectionLost(DeviceConnectionLostEvent e)
  {
    // If we are not handling a measurement on the current session return.
    if (e.FittingSessionId == FittingSupport.Value.SessionId)
    {
      // restore session data
      EndMeasurementSession(true);
      OnConnectionLost();
    }
  }

  /// <summary>
  /// Determines whether this instance can execute step change.
  /// </summary>
  protected virtual bool CanExecuteStepChange()
  {
    // Leaving the step is blocked while the device is measuring or connecting, so a running
    // measurement cannot lose its session.
    return !VerifitSupport.Value.IsMeasuringOrConnecting;
  }

  /// <summary>
  /// Called when measurement was started.
  /// </summary>
  protected virtual void OnMeasurementStarted()
  {
    // Default implementation - no overrides needed.
  }

  /// <summary>
  /// Called when measurement was stopped.
  /// </summary>
  protected virtual void OnMeasurementStopped()
  {
    // Default implementation - no overrides needed.
  }

  /// <summary>
  /// Called when measurement was completed.
  /// </summary>
  protected virtual void OnMeasurementCompleted()
  {
    // Default implementation - no overrides needed.
  }

  /// <summary>
  /// Called when equalization has finished.
  /// </summary>
  protected virtual void OnEqualizationFinished()
  {
    // Default implementation - no overrides needed.
  }

  /// <summary>
  /// Called when equalization was started.
  /// </summary>
  protected virtual void OnEqualizationStarted()
  {
    // Default implementation - no overrides needed.
  }

  /// <summary>
  /// Called when connection was lost.
  /// </summary>
  protected virtual void OnConnectionLost()
  {
    // Default implementation - no overrides needed.
  }

  protected virtual void OnActivate()
  {
    // Marks that events were subscribed at least once. Deactivation checks this flag so it does
    // not unsubscribe handlers that were never added.
    WasActivated = true;

    SubscribeToEvents();
  }

  protected virtual void OnDeactivate()
  {
    UnsubscribeFromEvents();
  }

  public virtual void OnStepExit(string targetStepName)
  {
    // A null target is taken as no real step change, and graphs stay open.
    if (targetStepName is not null)
    {
      // Close graphs
      VerifitSupport.Value.CloseFloatingGraphs(FloatingGraphName);
    }
  }

  public bool IsActive
  {
    get => GetBackingValue<bool>();
    set
    {
      // The value is stored before the handlers run, so IsActive already holds the new value when
      // they read it.
      SetBackingValue(value);

      if (IsActive)
      {
        OnActivate();
      }
      else if (WasActivated)
      {
        OnDeactivate();
      }
    }
  }

  protected void StartMeasurementSession()
  {
    // The temporary session must exist before the start command runs. Otherwise measurement events
    // would arrive with no session to restore.
    MeasurementSessionId = temporarySessionManager.Value
      .StartTemporarySession(TemporarySessionOwner.CommonOwners.VerifitMeasurement, false);
    GetCommand("StartMeasurementVerifit")
      .Execute(null);
  }
}
