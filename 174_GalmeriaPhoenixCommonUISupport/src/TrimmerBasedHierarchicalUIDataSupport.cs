/*
 * Bundles eight lazily resolved services into one exported object, so a consumer can take a single
 * dependency and read each service back through its getter. The constructor only stores the Lazy
 * wrappers it is given; nothing is resolved there, so each service is created only when a caller
 * first reads Value on the returned wrapper. Because every getter hands out the same stored
 * instance, all callers share one resolved value per wrapper, as Lazy caches the value it creates.
 */
namespace Galmeria.Phoenix.CommonUI.Support
{
    using System;
    using Galmeria.Phoenix.Application.ApplicationCore;
    using Galmeria.Phoenix.Application.BusinessTierFacade;
    using Galmeria.Phoenix.BusinessLogic.ProgramManager;
    using Galmeria.Phoenix.BusinessLogic.TrimmerManager;
    using Galmeria.Phoenix.BusinessLogic.UndoRedoManager;
    using Galmeria.Phoenix.Composition;
// using Galmeria.Phoenix.Config.Contracts;


    [Export(typeof(ITrimmerBasedHierarchicalUIDataSupport), IsSingleton = true)]
    public class TrimmerBasedHierarchicalUIDataSupport : ITrimmerBasedHierarchicalUIDataSupport
    {
        /// <summary>
        /// Each dependency is kept as its Lazy wrapper rather than as a resolved value, so building
        /// this object never forces the services themselves to be created.
        /// </summary>
        private readonly Lazy<ITrimmerManager> trimmerManager;
        private readonly Lazy<IUndoRedoManager> undoRedoManager;
        private readonly Lazy<IProgramManager> programManager;
        private readonly Lazy<ISideCouplingManager> sideCouplingManager;
        private readonly Lazy<IEventAggregator> eventAggregator;
        private readonly Lazy<IFittingSupport> fittingSupport;
        private readonly Lazy<ISelectionSupport> selectionSupport;
        private readonly Lazy<ISortingService> sortingService;

        /// <summary>
        /// Arguments are stored without checks; a null wrapper is kept as given and only fails once
        /// a caller dereferences the property that returns it.
        /// </summary>
        [ImportingConstructor]
        public TrimmerBasedHierarchicalUIDataSupport(
            Lazy<ITrimmerManager> trimmerManager,
            Lazy<IUndoRedoManager> undoRedoManager,
            Lazy<IProgramManager> programManager,
            Lazy<ISideCouplingManager> sideCouplingManager,
            Lazy<IEventAggregator> eventAggregator,
            Lazy<IFittingSupport> fittingSupport,
            Lazy<ISelectionSupport> selectionSupport,
            Lazy<ISortingService> sortingService)
        {
            this.trimmerManager = trimmerManager;
            this.undoRedoManager = undoRedoManager;
            this.programManager = programManager;
            this.sideCouplingManager = sideCouplingManager;
            this.eventAggregator = eventAggregator;
            this.fittingSupport = fittingSupport;
            this.selectionSupport = selectionSupport;
            this.sortingService = sortingService;
        }


        /// <summary>
        /// Returns the wrapper itself, not its Value, so reading this property never triggers
        /// resolution of the trimmer manager.
        /// </summary>
        public Lazy<ITrimmerManager> TrimmerManager
        {
            get { return this.trimmerManager; }
        }


        public Lazy<IUndoRedoManager> UndoRedoManager
        {
            get { return this.undoRedoManager; }
        }


        public Lazy<IProgramManager> ProgramManager
        {
            get { return this.programManager; }
        }


        public Lazy<ISideCouplingManager> SideCouplingManager
        {
            get { return this.sideCouplingManager; }
        }


        public Lazy<IEventAggregator> EventAggregator
        {
            get { return this.eventAggregator; }
        }


        public Lazy<IFittingSupport> FittingSupport
        {
            get { return this.fittingSupport; }
        }


        public Lazy<ISelectionSupport> SelectionSupport
        {
            get { return this.selectionSupport; }
        }


        /// <summary>
        /// Like the other getters, it hands back the shared wrapper; resolution happens in
        /// whichever caller first reads Value.
        /// </summary>
        public Lazy<ISortingService> SortingService
        {
            get { return this.sortingService; }
        }
    }
}
