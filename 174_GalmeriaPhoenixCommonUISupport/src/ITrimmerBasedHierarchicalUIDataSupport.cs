/*
 * Bundles the services that hierarchical trimmer-based UI data relies on. Each service is wrapped
 * in Lazy, so it is created on its first Value access rather than when the bundle is built. The
 * three business-logic manager types are written fully qualified.
 */
using System;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.BusinessLogic.ProgramManager;
using Galmeria.Phoenix.BusinessLogic.TrimmerManager;
using Galmeria.Phoenix.BusinessLogic.UndoRedoManager;

namespace Galmeria.Phoenix.CommonUI.Support;

public interface ITrimmerBasedHierarchicalUIDataSupport
{
    Lazy<Galmeria.Phoenix.BusinessLogic.TrimmerManager.ITrimmerManager> TrimmerManager { get; }

    Lazy<Galmeria.Phoenix.BusinessLogic.UndoRedoManager.IUndoRedoManager> UndoRedoManager { get; }

    Lazy<Galmeria.Phoenix.BusinessLogic.ProgramManager.IProgramManager> ProgramManager { get; }

    Lazy<ISideCouplingManager> SideCouplingManager { get; }

    Lazy<IEventAggregator> EventAggregator { get; }

    Lazy<IFittingSupport> FittingSupport { get; }

    Lazy<ISelectionSupport> SelectionSupport { get; }

    Lazy<ISortingService> SortingService { get; }
}
