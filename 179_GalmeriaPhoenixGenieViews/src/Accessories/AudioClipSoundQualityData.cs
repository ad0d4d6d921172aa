/*
 * Binds the shared remote-microphone configuration for one side to the trimmer named
 * RemoteMicSoundQualityModifier and the FullerToBrighter range. It is exported as a non-singleton.
 * Its Factory delegate takes only the side, and the other constructor parameters are imported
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

[Export( typeof(AudioClipSoundQualityData), IsSingleton = false )]
public class AudioClipSoundQualityData : AudioClipConfigurationData
{
    /// <summary>
    /// C# runs field initializers before the base constructor, so TrimmerName already returns this
    /// value while the base is being constructed.
    /// </summary>
    private readonly string trimmerName = "RemoteMicSoundQualityModifier";

    [ImportingConstructor]
    public AudioClipSoundQualityData( StrictSide side,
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
        // String.AudioClipAccessories.Control.RemoteMicSoundQualityModifier.Label, so renaming the
        // field also changes the lookup key.
        LabelKey = $"String.AudioClipAccessories.Control.{trimmerName}.Label";
        }

    protected override string TrimmerName => trimmerName;

    /// <summary>
    /// The graphic key is the same string as the options range, so changing OptionsRange changes
    /// both.
    /// </summary>
    protected override string CollectionGraphicKey => OptionsRange;

    protected override string OptionsRange => "FullerToBrighter";

    [ImportingFactory]
    public delegate AudioClipSoundQualityData Factory( StrictSide side );
}
