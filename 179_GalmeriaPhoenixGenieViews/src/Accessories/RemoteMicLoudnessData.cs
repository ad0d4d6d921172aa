/*
 * Binds the shared remote-microphone configuration for one side to the trimmer named
 * RemoteMicLoudnessModifier and the SofterToLouder range. It is exported as a non-singleton. Its
 * Factory delegate takes only the side, and the other constructor parameters are imported
 * services.
 */
using System;

using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.BusinessLogic.ProgramManager;
using Galmeria.Phoenix.BusinessLogic.TrimmerManager;
using Galmeria.Phoenix.BusinessLogic.UndoRedoManager;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;

namespace Galmeria.Phoenix.GenieViews.Accessories;

[Export( typeof(RemoteMicLoudnessData), IsSingleton = false )]
public class RemoteMicLoudnessData : AudioClipConfigurationData
{
    /// <summary>
    /// This value is set before the base constructor runs, so TrimmerName returns it even during
    /// base construction.
    /// </summary>
    private readonly string trimmerName = "RemoteMicLoudnessModifier";

    [ImportingConstructor]
    public RemoteMicLoudnessData( StrictSide side,
                                  Lazy<ITrimmerManager> trimmerManager,
                                  Lazy<IUndoRedoManager> undoRedoManager,
                                  Lazy<IProgramManager> programManager,
                                  Lazy<ISideCouplingManager> sideCouplingManager,
                                  Lazy<IEventAggregator> eventAggregator,
                                  Lazy<IFittingSupport> fittingSupport,
                                  Lazy<ISelectionSupport> selectionSupport,
                                  Lazy<ISortingService> sortingService )
        : base( trimmerManager, undoRedoManager, programManager, sideCouplingManager, eventAggregator, fittingSupport, selectionSupport, sortingService, side )
        {
        // The key is built from the trimmer name, giving
        // String.AudioClipAccessories.Control.RemoteMicLoudnessModifier.Label, so renaming the
        // field also changes the lookup key.
        LabelKey = $"String.AudioClipAccessories.Control.{trimmerName}.Label";
        }

    protected override string TrimmerName => trimmerName;

    /// <summary>
    /// The graphic key mirrors OptionsRange, so both are "SofterToLouder", shared with
    /// MRelativeToRemoteMicData.
    /// </summary>
    protected override string CollectionGraphicKey => OptionsRange;

    protected override string OptionsRange => "SofterToLouder";

    [ImportingFactory]
    public delegate RemoteMicLoudnessData Factory( StrictSide side );
}
