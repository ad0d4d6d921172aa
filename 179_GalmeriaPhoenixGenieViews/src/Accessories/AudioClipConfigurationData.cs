/*
 * Shared base for the remote-microphone accessory settings: it passes the lazily resolved services
 * and an optional side unchanged to StreamConfigurationData and fixes the unit name. Each subclass
 * supplies its own trimmer name, options range and label key.
 */
using System;

using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.BusinessLogic.ProgramManager;
using Galmeria.Phoenix.BusinessLogic.TrimmerManager;
using Galmeria.Phoenix.BusinessLogic.UndoRedoManager;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;

namespace Galmeria.Phoenix.GenieViews.Accessories;

public abstract class AudioClipConfigurationData : StreamConfigurationData
{
    /// <summary>
    /// Side defaults to null, but each subclass shown passes a non-nullable StrictSide, so for them
    /// it always arrives set.
    /// </summary>
    protected AudioClipConfigurationData( Lazy<ITrimmerManager> trimmerManager,
                                          Lazy<IUndoRedoManager> undoRedoManager,
                                          Lazy<IProgramManager> programManager,
                                          Lazy<ISideCouplingManager> sideCouplingManager,
                                          Lazy<IEventAggregator> eventAggregator,
                                          Lazy<IFittingSupport> fittingSupport,
                                          Lazy<ISelectionSupport> selectionSupport,
                                          Lazy<ISortingService> sortingService,
                                          StrictSide? side = null )
    : base( trimmerManager, undoRedoManager, programManager, sideCouplingManager, eventAggregator,  fittingSupport, selectionSupport, sortingService, side )
    {
    }

    /// <summary>
    /// No subclass shown overrides this, so all three report "RemoteMic".
    /// </summary>
    protected override string UnitName => "RemoteMic";
}
