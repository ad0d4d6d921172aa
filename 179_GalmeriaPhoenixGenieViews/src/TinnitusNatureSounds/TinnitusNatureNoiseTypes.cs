/*
 * Nature-sound variant of the tinnitus noise type list. It hands every service to the
 * TinnitusNoiseTypes base and adds only two things of its own: the set of supported noise type
 * names and a fixed sorting context string. Instances come from the Factory delegate, so the
 * composition container fills in the services while the caller passes only the noise type names.
 */
using System;
using System.Collections.Generic;

using Galmeria.Phoenix.BusinessLogic.ProgramManager;
using Galmeria.Phoenix.BusinessLogic.TinnitusManager;
using Galmeria.Phoenix.BusinessLogic.TrimmerManager;
using Galmeria.Phoenix.BusinessLogic.UndoRedoManager;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.GenieViews.Tinnitus;

namespace Galmeria.Phoenix.GenieViews.TinnitusNatureSounds
{
    [Export(typeof(TinnitusNatureNoiseTypes), IsSingleton = false)]
    public class TinnitusNatureNoiseTypes : TinnitusNoiseTypes
    {
        [ImportingConstructor]
        public TinnitusNatureNoiseTypes(
            IEnumerable<string> supportedNoiseTypes,
            Lazy<ITrimmerManager> trimmerManager,
            Lazy<IUndoRedoManager> undoRedoManager,
            Lazy<IProgramManager> programManager,
            Lazy<ITinnitusManager> tinnitusManager,
            Lazy<ISelectionSupport> selectionSupport,
            Lazy<ISideCouplingManager> sideCouplingManager,
            Lazy<ISortingService> sortingService,
            Lazy<IFittingSupport> fittingSupport,
            Lazy<IKnowConnectedSides> connectedSidesInfo,
            IViewModelSupport viewModelSupport)
        : base(
            trimmerManager,
            undoRedoManager,
            programManager,
            tinnitusManager,
            selectionSupport,
            sideCouplingManager,
            sortingService,
            fittingSupport,
            connectedSidesInfo,
            viewModelSupport)
        {
            // The sequence is stored exactly as passed, with no copy and no null check.
            SupportedNoiseTypes = supportedNoiseTypes;
        }

        protected override IEnumerable<string> SupportedNoiseTypes { get; }

        protected override string SortingContext => "Tinnitus.NatureNoiseTypes";

        /// <summary>
        /// The caller supplies only supportedNoiseTypes; the remaining constructor arguments are
        /// resolved by the container.
        /// </summary>
        [ImportingFactory]
        public delegate TinnitusNatureNoiseTypes Factory(IEnumerable<string> supportedNoiseTypes);
    }
}
