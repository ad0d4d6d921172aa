/*
 * Supplies the broadband variant of the tinnitus noise-type selection. All selection behaviour
 * lives in TinnitusNoiseTypes, and this subclass only fixes which noise types are offered and the
 * sorting context. The caller passes the supported types through the Factory delegate, and they
 * are stored as given.
 */
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.GenieViews.Tinnitus;

namespace Galmeria.Phoenix.GenieViews.TinnitusBroadbandSounds;

/// <summary>
/// Handles the Noise Types selection for Tinnitus Broadband Noise View.
/// </summary>
[Export(typeof(TinnitusBroadbandNoiseTypes), IsSingleton = false)]
public class TinnitusBroadbandNoiseTypes : TinnitusNoiseTypes
{
    [ImportingConstructor]
    public TinnitusBroadbandNoiseTypes(
        IEnumerable<string> supportedNoiseTypes,
        Lazy<BusinessLogic.TrimmerManager.ITrimmerManager> trimmerManager,
        Lazy<BusinessLogic.UndoRedoManager.IUndoRedoManager> undoRedoManager,
        Lazy<BusinessLogic.ProgramManager.IProgramManager> programManager,
        Lazy<BusinessLogic.TinnitusManager.ITinnitusManager> tinnitusManager,
        Lazy<ISelectionSupport> selectionSupport,
        Lazy<ISideCouplingManager> sideCouplingManager,
        Lazy<ISortingService> sortingService,
        Lazy<IFittingSupport> fittingSupport,
        Lazy<IKnowConnectedSides> connectedSidesInfo,
        IViewModelSupport viewModelSupport
    )
        : base(trimmerManager, undoRedoManager, programManager, tinnitusManager, selectionSupport, sideCouplingManager, sortingService, fittingSupport, connectedSidesInfo, viewModelSupport)
    {
        // The reference is kept rather than copied, so a lazily evaluated sequence is evaluated
        // again each time the base enumerates it.
        SupportedNoiseTypes = supportedNoiseTypes;
    }

    protected override IEnumerable<string> SupportedNoiseTypes { get; }

    protected override string SortingContext => "Tinnitus.BroadbandNoiseTypes";

    #region Factory

    /// <summary>
    /// The delegate's one parameter maps onto the supportedNoiseTypes constructor argument; the
    /// container injects every other dependency.
    /// </summary>
    [ImportingFactory]
    public delegate TinnitusBroadbandNoiseTypes Factory(IEnumerable<string> supportedNoiseTypes);

    #endregion Factory
}
