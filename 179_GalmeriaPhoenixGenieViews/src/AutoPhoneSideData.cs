/*
 * Side-level view data for the auto-phone program trimmer, built on the shared trimmer-based
 * hierarchical base class. It holds no state of its own. The constructor forwards every dependency
 * to the base, and the overrides supply the unit "AuxDetection", the trimmer "AutoPhoneProgram",
 * the undo/redo format key, the sorting context and the label key and id for each value. Instances
 * are made through the Factory delegate, one per StrictSide. Path throws InvalidOperationException
 * when Side has no value.
 */
using System;
using System.Globalization;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.ProgramManager;
using Galmeria.Phoenix.BusinessLogic.TrimmerManager;
using Galmeria.Phoenix.BusinessLogic.UndoRedoManager;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Core;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.GenieViews
{
  /// <summary>
  /// Auto phone side level <see cref="TrimmerBasedHierarchicalUIData"/>.
  /// </summary>
  [Export(typeof(AutoPhoneSideData), IsSingleton = false)]
  public class AutoPhoneSideData : TrimmerBasedHierarchicalUIData
  {
    /// <summary>
    /// The format for building label key for trimmer values.
    /// </summary>
    private const string LabelKeyFormat = "String.Common.AutoPhone.{0}.Label";

    /// <summary>
    /// The side comes first here but is passed last to the base constructor. The other dependencies
    /// keep their order.
    /// </summary>
    [ImportingConstructor]
    public AutoPhoneSideData(
      StrictSide side,
      Lazy<ITrimmerManager> trimmerManager,
      Lazy<IUndoRedoManager> undoRedoManager,
      Lazy<IProgramManager> programManager,
      Lazy<ISideCouplingManager> sideCouplingManager,
      Lazy<IEventAggregator> eventAggregator,
      Lazy<IFittingSupport> fittingSupport,
      Lazy<ISelectionSupport> selectionSupport,
      Lazy<ISortingService> sortingService)
      : base(
        trimmerManager,
        undoRedoManager,
        programManager,
        sideCouplingManager,
        eventAggregator,
        fittingSupport,
        selectionSupport,
        sortingService,
        side)
    {
    }

    /// <summary>
    /// Factory for auto phone side data.
    /// </summary>
    [ImportingFactory]
    public delegate AutoPhoneSideData Factory(StrictSide side);

    /// <inheritDoc/>
    public override string Path => this.Side.HasValue
      ? TrimmerPath.Create(SystemPart.Unit, this.Side.Value, "AuxDetection", "AutoPhoneProgram")
      : throw new InvalidOperationException("This is sideable trimmer and it requires a Side to be defined.");

    /// <inheritDoc/>
    protected override string UnitName => "AuxDetection";

    /// <inheritDoc/>
    protected override string TrimmerName => "AutoPhoneProgram";

    /// <inheritDoc/>
    protected override string UndoRedoFormatKey => "String.UndoRedo.ProgramManager.Format(AutoPhone)";

    /// <inheritDoc/>
    protected override string SortingContext => "AutoPhone";

    /// <inheritDoc/>
    protected override string GetValueLabelKey(string value)
    {
      // Builds the localization key for a trimmer value with the invariant culture; for example,
      // "Auto" gives "String.Common.AutoPhone.Auto.Label".
      return string.Format(CultureInfo.InvariantCulture, LabelKeyFormat, value);
    }

    /// <inheritDoc/>
    protected override string GetId(string value)
    {
      // Ids keep the AutoPhone prefix but drop the String.Common part and the label suffix; for
      // example, "Auto" gives "AutoPhone.Auto".
      return $"AutoPhone.{value}";
    }
  }
}
