/*
 * Drives a two-sided fitting grid whose Left and Right side grids are built from the same trimmer
 * configurations, with selected cells changing trimmer gains through the base binaural grid. Event
 * subscriptions route mouse-wheel input to gain changes, acoustics changes to per-side
 * reinitialization, and the end of a temporary session to a full reinitialization. The
 * ShowCompressionRatio and ShowMPO flags are pushed down to the side grids by the update methods.
 * Each of those methods captures the Left and Right selection lists before the push and assigns
 * them back afterwards. Reinitialize chooses between the newer update methods and the older toggle
 * method according to a feature toggle.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.BusinessLogic.ProgramManager;
using Galmeria.Phoenix.BusinessLogic.TrimmerManager;
using Galmeria.Phoenix.BusinessLogic.UndoRedoManager;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.Configuration.FeatureToggles;

namespace Galmeria.Phoenix.GenieViews.FittingGrids
{
  [Export(typeof(FittingGrid), IsSingleton = false)]
  public class FittingGrid : TrimmerBasedBinauralGrid<FittingGridsResolutionSelectorFactory>
  {
    private bool _showCompressionRatio;
    private bool _showMPO;
    private bool _isActive;

    private readonly Lazy<IFrequencyLoweringTrimmerHelper> _frequencyLoweringTrimmerHelper;
    private readonly Lazy<ITemporarySessionManager> _temporarySessionManager;
    private readonly Lazy<IQueryFeatureTogglesConfiguration> _featureTogglesConfig;


    /// <summary>
    /// Owner filter for the temporary session manager, so that incoming acoustics events are
    /// compared only with the first active session owned by the Acoustics owner.
    /// </summary>
    private readonly TemporarySessionOwner[] _acousticsViewFriendlyTemporarySessionOwner =
    {
      TemporarySessionOwner.CommonOwners.Acoustics
    };

    [ImportingConstructor]
    public FittingGrid(GridName gridName,
      TrimmerConfiguration[] trimmerConfigurations,
      Lazy<ITrimmerManager> trimmerManager,
      Lazy<IUndoRedoManager> undoRedoManager,
      Lazy<IProgramManager> programManager,
      Lazy<IFittingSupport> fittingSupport,
      Lazy<ISelectionSupport> selectionSupport,
      Lazy<IEventAggregator> eventAggregator,
      Lazy<IGridResolution<FittingGridsResolutionSelectorFactory>> gridResolution,
      Lazy<ITemporarySessionManager> temporarySessionManager,
      FittingSideGrid.Factory fittingSideGridFactory,
      FittingGridsState.Factory fittingGridStateFactory,
      Lazy<IFrequencyLoweringTrimmerHelper> frequencyLoweringTrimmerHelper,
      Lazy<IQueryFeatureTogglesConfiguration> featureTogglesConfig)
      : base(trimmerManager, undoRedoManager, programManager, fittingSupport, selectionSupport, eventAggregator,
        gridResolution, () => fittingGridStateFactory.Invoke())
    {
      GridName = gridName;

      _temporarySessionManager = temporarySessionManager;

      // Both side grids receive the same trimmer configuration array; only the side differs.
      Left = fittingSideGridFactory.Invoke(StrictSide.Left, trimmerConfigurations);
      Right = fittingSideGridFactory.Invoke(StrictSide.Right, trimmerConfigurations);

      _frequencyLoweringTrimmerHelper = frequencyLoweringTrimmerHelper;

      _featureTogglesConfig = featureTogglesConfig;
    }

    /// <summary>
    /// A new command instance is created on every read of this property.
    /// </summary>
    public IUICommand CompressionRatioCommand
      => new UICommand(ExecuteToggleCompressionRatio, IsCompressionRatioAvailable);

    public bool ShowCompressionRatio
    {
      get => _showCompressionRatio;
      set
      {
        _showCompressionRatio = value;
        RaisePropertyChanged(nameof(ShowCompressionRatio));
      }
    }

    public bool ShowMPO
    {
      get => _showMPO;
      set
      {
        _showMPO = value;
        RaisePropertyChanged(nameof(ShowMPO));
      }
    }

    public bool IsActive
    {
      get => _isActive;
      set
      {
        _isActive = value;
        RaisePropertyChanged(nameof(IsActive));
      }
    }


    public GridName GridName { get; }

    /// <summary>
    /// Each subscription added here is removed again in UnsubscribeFromEvents, after the base class
    /// has handled its own.
    /// </summary>
    public override void SubscribeToEvents()
    {
      base.SubscribeToEvents();
      SubscribeToEvent<MouseWheelEvent>(OnMouseWheel);
      SubscribeToEvent<AcousticsChangedEvent>(OnAcousticsChanged);
      SubscribeToEvent<TemporarySessionEndedEvent>(OnTemporarySessionEnded);
    }

    public override void UnsubscribeFromEvents()
    {
      base.UnsubscribeFromEvents();
      UnsubscribeFromEvent<MouseWheelEvent>(OnMouseWheel);
      UnsubscribeFromEvent<AcousticsChangedEvent>(OnAcousticsChanged);
      UnsubscribeFromEvent<TemporarySessionEndedEvent>(OnTemporarySessionEnded);
    }

    public override void Reinitialize()
    {
      base.Reinitialize();

      // With the toggle on, both the compression-ratio and MPO states are reapplied; with it off,
      // only the older compression-ratio toggle method runs and MPO is left untouched.
      if (_featureTogglesConfig.Value.IsEnabled(FeatureName.FittingGridsMPOCompressionRatio))
      {
        UpdateCompressionRatio();
        UpdateMPO();
      }
      else
      {
        ExecuteToggleCompressionRatio();
      }
    }

    /// <summary>
    /// Pushes ShowCompressionRatio to both side grids. The selection lists are captured first and
    /// assigned back once the side grids are updated; unlike UpdateMPO, no cells are removed here.
    /// </summary>
    public void UpdateCompressionRatio()
    {
      var selectedCells = new Sideable<IList>();
      foreach (var side in Sides)
      {
        selectedCells.Assign(side, side == StrictSide.Left ? LeftSelectedItems : RightSelectedItems);
      }

      ((FittingSideGrid)Left).ShowCompressionRatio(ShowCompressionRatio);
      ((FittingSideGrid)Right).ShowCompressionRatio(ShowCompressionRatio);

      foreach (var side in Sides)
      {
        var items = selectedCells.Value(side);
        if (side == StrictSide.Left)
        {
          LeftSelectedItems = items;
        }
        else
        {
          RightSelectedItems = items;
        }
      }
    }

    /// <summary>
    /// Pushes ShowMPO to both side grids. While MPO is hidden, it first removes row 0 cells from
    /// each side's selection, then assigns the captured lists back after the side grids are
    /// updated.
    /// </summary>
    public void UpdateMPO()
    {
      var selectedCells = new Sideable<IList>();
      foreach (var side in Sides)
      {
        var items = side == StrictSide.Left ? LeftSelectedItems : RightSelectedItems;
        // A null selection is carried through unchanged, and cells are removed only while MPO is
        // hidden.
        if (items != null && !ShowMPO)
        {
          // The matches are copied with ToList before removal because the selection list itself is
          // modified in place; a selection in rows 0, 2 and 3 ends up with rows 2 and 3.
          foreach (var cellViewModel in items.Cast<CellViewModel>().Where(c => c.RowId == 0).ToList())
          {
            items.Remove(cellViewModel);
          }
        }

        selectedCells.Assign(side, items);
      }

      ((FittingSideGrid)Left).ShowMPO(ShowMPO);
      ((FittingSideGrid)Right).ShowMPO(ShowMPO);

      foreach (var side in Sides)
      {
        var items = selectedCells.Value(side);
        if (side == StrictSide.Left)
        {
          LeftSelectedItems = items;
        }
        else
        {
          RightSelectedItems = items;
        }
      }
    }

    /// <summary>
    /// The format passes the action name through as it is.
    /// </summary>
    protected override string UndoRedoActionFormatKey { get; } = "{0}";

    /// <summary>
    /// Zero counts as a decrease: a delta of 3 gives the increase key, while 0 and -1 give the
    /// decrease key.
    /// </summary>
    protected override string GetUndoRedoActionKey(int delta)
      => delta <= 0
        ? "String.UndoRedo.Gain.Decrease"
        : "String.UndoRedo.Gain.Increase";

    protected override string GetUndoRedoAction(int delta, IList<StrictSide> affectedSides)
      => UndoRedoActionHelper.GetUndoRedoActionName(GetUndoRedoActionKey(delta), affectedSides.ToArray());

    /// <summary>
    /// A refresh happens only when the helper reports a binaural frequency lowering trimmer for the
    /// changed trimmer path in the current program slot.
    /// </summary>
    protected override bool ShouldRefresh(TrimmerChangedEvent eventData)
      => _frequencyLoweringTrimmerHelper.Value.ContainsBinauralFrequencyLoweringTrimmer(eventData.TrimmerPath,
        ProgramSlot);

    public override void SetSideCoupling(bool isSideCoupled)
    {
      base.SetSideCoupling(isSideCoupled);
      // When coupling is on and both sides have row headers, the IsHidden state of each side's
      // first row header is coupled. The master side's header is passed as the second argument and
      // the other side's header as the first.
      if (IsSideCouplingOn)
      {
        if (Left?.RowHeaders != null)
        {
          if (Right?.RowHeaders != null)
          {
            if (MasterSelectedSide == StrictSide.Left)
            {
              CoupleIsHidden(Right.RowHeaders[0], Left.RowHeaders[0]);
            }
            else
            {
              CoupleIsHidden(Left.RowHeaders[0], Right.RowHeaders[0]);
            }
          }
        }
      }
    }

    protected override void OnSelectionCoupled()
    {
      // Highlight data is published only while this grid is active, with one event per side.
      if (IsActive)
      {
        foreach (var chanel in Sides)
        {
          var selected = chanel == StrictSide.Left ? LeftSelectedItems : RightSelectedItems;
          // A side with no selection passes null to GetSelectedFrequencyRange.
          var range = this[chanel].GetSelectedFrequencyRange(selected?.Cast<CellViewModel>().ToList());
          PublishEvent(new HighlightedGraphCurveDataChangedEvent
          {
            FittingSessionId = FittingSupport.SessionId,
            Side = chanel,
            Data = new FrequencyRangeData(range)
          });
        }
      }
    }

    private void OnMouseWheel(MouseWheelEvent e)
    {
      var lines = e.Lines;
      // The wheel direction decides whose CanExecute gates the change, and the raw line count
      // becomes the trimmer delta. For example, -2 lines checks Decrease and passes -2, while 0
      // lines does nothing.
      if ((lines > 0 && Increase?.CanExecute(null) == true) ||
          (lines < 0 && Decrease?.CanExecute(null) == true))
      {
        ChangeTrimmers(LeftSelectedItems?.Cast<CellViewModel>().ToList(),
          RightSelectedItems?.Cast<CellViewModel>().ToList(), lines);
      }
    }

    /// <summary>
    /// This is the command's enabled check: it is true when either side has at least one enabled
    /// item.
    /// </summary>
    private bool IsCompressionRatioAvailable()
    {
      return IsAnyItemEnabled(StrictSide.Right) || IsAnyItemEnabled(StrictSide.Left);
    }

    /// <summary>
    /// Older compression-ratio method, used when the feature toggle is off and as the
    /// CompressionRatioCommand action. It removes row 0 cells from the selection while
    /// ShowCompressionRatio is true, calls ToggleCompressionRatio on both side grids with the
    /// current flag, then restores the captured lists.
    /// </summary>
    private void ExecuteToggleCompressionRatio()
    {
      var selectedCells = new Sideable<IList>();
      foreach (var side in Sides)
      {
        var items = side == StrictSide.Left ? LeftSelectedItems : RightSelectedItems;
        if (items != null && ShowCompressionRatio)
        {
          foreach (var cellViewModel in items.Cast<CellViewModel>().Where(c => c.RowId == 0).ToList())
          {
            items.Remove(cellViewModel);
          }
        }

        selectedCells.Assign(side, items);
      }

      ((FittingSideGrid)Left).ToggleCompressionRatio(ShowCompressionRatio);
      ((FittingSideGrid)Right).ToggleCompressionRatio(ShowCompressionRatio);

      foreach (var side in Sides)
      {
        var items = selectedCells.Value(side);
        if (side == StrictSide.Left)
        {
          LeftSelectedItems = items;
        }
        else
        {
          RightSelectedItems = items;
        }
      }
    }

    protected override System.Windows.Input.ICommand CreateIncreaseCommand()
    {
      var increase = base.CreateIncreaseCommand();
      
      // If performance logging is absent or its program-modification sensor is off, the base
      // command is returned unwrapped; otherwise each gain change is also reported to the logger.
      if (LoggingExtensions.PerformanceAreasLogging?.IsProgramModificationSensorEnabled() != true)
        return increase;

      return CreateProxyCommand(increase, "Increase", () =>
      {
        LoggingExtensions.PerformanceAreasLogging?.OnChangingGains();
      });
    }

    protected override System.Windows.Input.ICommand CreateDecreaseCommand()
    {
      var decrease = base.CreateDecreaseCommand();
      
      // Same gating as the increase command, so decreases are reported only when the sensor is
      // enabled.
      if (LoggingExtensions.PerformanceAreasLogging?.IsProgramModificationSensorEnabled() != true)
        return decrease;

      return CreateProxyCommand(decrease, "Decrease", () =>
      {
        LoggingExtensions.PerformanceAreasLogging?.OnChangingGains();
      });
    }
    
    /// <summary>
    /// Wraps a command so that Execute runs the target and then the extra action, and CanExecute is
    /// forwarded unchanged; both calls pass null as the parameter, and commandId becomes the
    /// wrapper's Id.
    /// </summary>
    private System.Windows.Input.ICommand CreateProxyCommand(System.Windows.Input.ICommand targetCommand, string commandId, Action extraAction)
    {
      return new UICommand(
        execute: () =>
        {
          targetCommand.Execute(null);
          extraAction();
        },
        canExecute: () => targetCommand.CanExecute(null)
      ) { Id = commandId };
    }
    

    private void OnAcousticsChanged(AcousticsChangedEvent e)
    {
      // Events from any session other than the first active Acoustics-owned temporary session are
      // ignored.
      if (e.FittingSessionId == _temporarySessionManager.Value.GetFirstActiveSession(_acousticsViewFriendlyTemporarySessionOwner))
      {
        // Only the side grid named by the event is reinitialized; any side other than Left maps to
        // Right.
        ReinitializeGrid(e.FittingSessionId, e.Side == StrictSide.Left ? Left : Right);
      }
    }

    private void OnTemporarySessionEnded(TemporarySessionEndedEvent e)
    {
      // Ending a temporary session reinitializes the whole grid, including the feature-toggled
      // compression-ratio and MPO handling.
      Reinitialize();
    }

    /// <summary>
    /// Creates instances from a grid name and trimmer configurations, while the remaining
    /// constructor dependencies are supplied through composition.
    /// </summary>
    [ImportingFactory]
    public delegate FittingGrid Factory(GridName gridName, TrimmerConfiguration[] trimmerConfigurations);
  }
}
