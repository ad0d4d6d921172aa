/*
 * Exposes the tinnitus amplitude modulation trimmer as a non-singleton hierarchical UI item. The
 * base class receives the injected managers and is configured through the keys and names
 * overridden below. Path resolves the trimmer binaurally in the program that is active for the
 * current fitting session. TrimmerName feeds both the per-value label keys and the item ids, so
 * renaming it changes both.
 */
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.GenieViews.TinnitusBroadbandSounds;

/// <summary>
/// Tinnitus amplitude modulation (AM) available for broadband noise type
/// </summary>
[Export(typeof(TinnitusAmplitudeModulation), IsSingleton = false)]
public class TinnitusAmplitudeModulation : TrimmerBasedHierarchicalUIData
{
    #region Constructor
    [ImportingConstructor]
    public TinnitusAmplitudeModulation(
        Lazy<BusinessLogic.TrimmerManager.ITrimmerManager> trimmerManager,
        Lazy<BusinessLogic.UndoRedoManager.IUndoRedoManager> undoRedoManager,
        Lazy<BusinessLogic.ProgramManager.IProgramManager> programManager,
        Lazy<ISideCouplingManager> sideCouplingManager,
        Lazy<IEventAggregator> eventAggregator,
        Lazy<IFittingSupport> fittingSupport,
        Lazy<ISelectionSupport> selectionSupport,
        Lazy<ISortingService> sortingService)
        : base(trimmerManager, undoRedoManager, programManager, sideCouplingManager, eventAggregator, fittingSupport, selectionSupport, sortingService)
    {
        // Label and description are given as string-resource keys, not as display text.
        LabelKey = "String.Tinnitus.AmplitudeModulation.Label";
        DescriptionKey = "String.Tinnitus.AmplitudeModulation.Description";
    }
    #endregion Constructor
    #region Overriden properties
    /// <summary>
    /// Binaural path to the amplitude modulation trimmer in the active program of the hearing
    /// instrument, so left and right share one setting.
    /// </summary>
    public override string Path => TrimmerPath.CreateBinaural(BusinessLogic.SystemPart.HearingInstrument, ProgramManager.Value.GetActiveProgram(FittingSupport.Value.SessionId), "Tinnitus", "AmplitudeModulation");

    protected override SideCouplingContext SideCouplingContext => SideCouplingContext.Tinnitus;

    protected override string UnitName => "Tinnitus";

    protected override string TrimmerName => "AmplitudeModulation";
    #endregion Overriden properties
    #region Protected methods
    /// <summary>
    /// Sorting context shared with the sorting service; it must stay distinct from other trimmer
    /// contexts such as "Tinnitus.BroadbandNoiseTypes".
    /// </summary>
    protected override string SortingContext => "Tinnitus.AmplitudeModulation";

    protected override string UndoRedoFormatKey => "String.UndoRedo.Tinnitus.AmplitudeModulation.Format(Modulation)";

    protected override string GetValueLabelKey(string value)
    {
        // For a trimmer value "X" this gives "String.Tinnitus.AmplitudeModulation.X.Label"; the
        // prefix is the literal "Tinnitus" and does not come from UnitName.
        return $"String.Tinnitus.{TrimmerName}.{value}.Label";
    }

    /// <summary>
    /// For value "X" the id is "AmplitudeModulation.X"; it includes no unit or side.
    /// </summary>
    protected override string GetId(string value) => $"{TrimmerName}.{value}";
    #endregion Protected methods

    #region Factory

    /// <summary>
    /// Parameterless delegate through which the composition container hands out new instances, with
    /// every dependency injected.
    /// </summary>
    [ImportingFactory]
    public delegate TinnitusAmplitudeModulation Factory();

    #endregion Factory
}
