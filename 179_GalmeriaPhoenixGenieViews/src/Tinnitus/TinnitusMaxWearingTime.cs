/*
 * Wraps a base class as a side-specific tinnitus control and gives it its label and description
 * keys. Composition builds it through a Factory delegate that takes the StrictSide. It resolves
 * the other dependencies itself and forwards everything to the base class, which holds the
 * control's behaviour. Reinitialize lets holders of the ITinnitusControl run Initialize again on
 * an existing instance instead of creating a new one.
 */
using System;
using Galmeria.Phoenix.BusinessLogic.ProgramManager;
using Galmeria.Phoenix.BusinessLogic.TinnitusManager;
using Galmeria.Phoenix.BusinessLogic.TrimmerManager;
using Galmeria.Phoenix.BusinessLogic.UndoRedoManager;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.CommonUI.Support.Tinnitus;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.Application.ApplicationCore;

namespace Galmeria.Phoenix.GenieViews.Tinnitus;

[Export(typeof(TinnitusMaxWearingTime), IsSingleton = false)]
public class TinnitusMaxWearingTime : TinnitusMaxWearingTimeBase, ITinnitusControl
{
    /// <summary>
    /// The side comes first so that it matches the Factory(StrictSide) signature. Composition
    /// supplies the remaining arguments.
    /// </summary>
    [ImportingConstructor]
    public TinnitusMaxWearingTime(StrictSide side,
                                  Lazy<ITinnitusManager> tinnitusManager,
                                  Lazy<ITrimmerManager> trimmerManager,
                                  Lazy<IUndoRedoManager> undoRedoManager,
                                  Lazy<IProgramManager> programManager,
                                  Lazy<IEventAggregator> eventAggregator,
                                  Lazy<ISideCouplingManager> sideCouplingManager,
                                  Lazy<IFittingSupport> fittingSupport,
                                  Lazy<ISelectionSupport> selectionSupport,
                                  Lazy<ITinnitusSupport> tinnitusSupport)
        : base(side, tinnitusManager, trimmerManager, undoRedoManager, programManager, eventAggregator, sideCouplingManager, fittingSupport, selectionSupport, tinnitusSupport)
    {
        // The keys are fixed and do not depend on the side.
        LabelKey = "String.Tinnitus.MaxWearingTime.Label";
        DescriptionKey = "String.Tinnitus.MaxWearingTime.Description";
    }
    /// <summary>
    /// Reinitialize only delegates to Initialize, so it repeats whatever setup Initialize performs.
    /// </summary>
    public void Reinitialize()
    {
        Initialize();
    }

    /// <summary>
    /// Delegate for the TinnitusMaxWearingTime constructor.
    /// </summary>
    [ImportingFactory]
    public delegate TinnitusMaxWearingTime Factory(StrictSide side);
}
