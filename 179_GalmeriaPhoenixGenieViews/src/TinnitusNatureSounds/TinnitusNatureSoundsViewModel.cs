/*
 * Builds the nature-sounds tinnitus screen on top of TinnitusSoundsViewModelBase and supplies the
 * list of offered sounds and the collection that shows them. SupportedNoiseTypes fetches the
 * nature sounds for the active fitting session from the tinnitus manager once and caches them.
 * CreateNoiseTypeCollection passes that list to the injected nature noise-type factory. Initialize
 * runs the base initialization before initializing SideCoupling.
 */
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.CommonUI.Support.Tinnitus;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.GenieViews.Tinnitus;
using Galmeria.Phoenix.GenieViews.TinnitusBroadbandSounds;

namespace Galmeria.Phoenix.GenieViews.TinnitusNatureSounds;

/// <summary>
/// Main interface for the Tinnitus Nature sounds
/// </summary>
[Export(typeof(TinnitusNatureSoundsViewModel), IsSingleton = false)]
public class TinnitusNatureSoundsViewModel : TinnitusSoundsViewModelBase
{
    #region Fields

    /// <summary>
    /// Null until SupportedNoiseTypes is first read, and never reset afterwards, so a later change
    /// of ActiveFittingSessionId keeps the first list.
    /// </summary>
    private IEnumerable<string> noiseTypes;
    private readonly TinnitusNatureNoiseTypes.Factory tinnitusNatureNoiseTypesFactory;

    #endregion Fields

    #region Constructor

    [ImportingConstructor]
    public TinnitusNatureSoundsViewModel(
        Lazy<BusinessLogic.TinnitusManager.ITinnitusManager> tinnitusManager,
        Lazy<BusinessLogic.TrimmerManager.ITrimmerManager> trimmerManager,
        Lazy<BusinessLogic.UndoRedoManager.IUndoRedoManager> undoRedoManager,
        Lazy<BusinessLogic.ProgramManager.IProgramManager> programManager,
        Lazy<ITinnitusSupport> tinnitusSupport,
        Lazy<IKnowConnectedSides> connectedSidesInfo,
        IViewModelSupport viewModelSupport,
        Lazy<ISelectionSupport> selectionSupport,
        TinnitusSignalLevel.Factory tinnitusSignalLevelFactory,
        TinnitusNatureNoiseTypes.Factory tinnitusNatureNoiseTypesFactory,
        SideCouplingData.Factory sideCouplingDataFactory)
        : base(tinnitusManager, trimmerManager, undoRedoManager, programManager, tinnitusSupport, connectedSidesInfo, viewModelSupport, selectionSupport, tinnitusSignalLevelFactory, sideCouplingDataFactory)
    {
        this.tinnitusNatureNoiseTypesFactory = tinnitusNatureNoiseTypesFactory;
    }

    #endregion Constructor
    #region Public methods
    public override void Initialize()
    {
        base.Initialize();

        // This subclass initializes SideCoupling itself, after the base setup has finished.
        SideCoupling.Initialize();
    }
    #endregion Public methods
    #region Protected methods

    protected override TinnitusNoiseTypes CreateNoiseTypeCollection()
    {
        // Reading SupportedNoiseTypes here triggers the manager query if it has not already run.
        return tinnitusNatureNoiseTypesFactory(SupportedNoiseTypes);
    }

    protected override IEnumerable<string> SupportedNoiseTypes
    {
        get
        {
            // If GetNatureSounds returns null, this check passes again and the manager is queried
            // on every read.
            if (noiseTypes == null)
            {
                noiseTypes = TinnitusManager.Value.GetNatureSounds(ActiveFittingSessionId);
            }

            return noiseTypes;
        }
    }

    #endregion
}
