/*
 * Defines the TV box microphone balance control for one side. It is bound to the trimmer
 * "TVBoxMicBalanceModifier" and uses the "SofterToLouder" range. Paths under "TVBoxStream", undo
 * text, tooltips and coupling come from StreamConfigurationData through TVBoxConfigurationData.
 * Callers create instances per side through the Factory delegate.
 */
namespace Galmeria.Phoenix.GenieViews.Accessories
{
    using System;
    using Galmeria.Phoenix.Application.ApplicationCore;
    using Galmeria.Phoenix.BusinessLogic.ProgramManager;
    using Galmeria.Phoenix.BusinessLogic.TrimmerManager;
    using Galmeria.Phoenix.BusinessLogic.UndoRedoManager;
    using Galmeria.Phoenix.Composition;
    using Galmeria.Phoenix.CommonUI;
    using Galmeria.Phoenix.CommonUI.Support;

    [Export(typeof(TVBoxBalanceData), IsSingleton = false)]
    public class TVBoxBalanceData : TVBoxConfigurationData
    {
        /// <summary>
        /// This is set by a field initializer, so it is ready before the base constructor runs.
        /// </summary>
        private readonly string trimmerName = "TVBoxMicBalanceModifier";

        [ImportingConstructor]
        public TVBoxBalanceData(
            StrictSide side,
            Lazy<ITrimmerManager> trimmerManager,
            Lazy<IUndoRedoManager> undoRedoManager,
            Lazy<IProgramManager> programManager,
            Lazy<ISideCouplingManager> sideCouplingManager,
            Lazy<IEventAggregator> eventAggregator,
            Lazy<IFittingSupport> fittingSupport,
            Lazy<ISelectionSupport> selectionSupport,
            Lazy<ISortingService> sortingService)
            : base(
                trimmerManager, undoRedoManager, programManager, sideCouplingManager, eventAggregator, fittingSupport, selectionSupport, sortingService,
                side)
        {
            // TV controls use the "String.TVAccessories" prefix, so this becomes
            // "String.TVAccessories.Control.TVBoxMicBalanceModifier.Label".
            LabelKey = "String.TVAccessories.Control." + this.trimmerName + ".Label";
        }

        protected override string TrimmerName => trimmerName;

        /// <summary>
        /// The graphic key reuses the range name, "SofterToLouder".
        /// </summary>
        protected override string CollectionGraphicKey => OptionsRange;

        protected override string OptionsRange => "SofterToLouder";

        /// <summary>
        /// The caller passes only the side when creating an instance.
        /// </summary>
        [ImportingFactory]
        public delegate TVBoxBalanceData Factory(StrictSide side);
    }
}
