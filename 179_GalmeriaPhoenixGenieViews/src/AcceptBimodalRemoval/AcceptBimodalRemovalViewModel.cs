namespace Galmeria.Phoenix.GenieViews.AcceptBimodalRemoval
{
    using System;
    using Galmeria.Phoenix.BusinessLogic.InstrumentSelectionManager;
    using Galmeria.Phoenix.CommonUI;
    using Galmeria.Phoenix.CommonUI.Support;
    using Galmeria.Phoenix.GenieViews.AcceptNewSelection;
    using Galmeria.Phoenix.Composition;

    /// <summary>
    /// Defines a view-model that handles the behavior of the "Accept bimodal removal" view.
    /// </summary>
    [Export(typeof(AcceptBimodalRemovalViewModel), IsSingleton = false)]
    public class AcceptBimodalRemovalViewModel : AcceptNewSelectionViewModel
    {
        
        /// <summary>
        /// Instantiates a new instance of the <see cref="AcceptBimodalRemovalViewModel"/> class.
        /// </summary>
        /// <param name="instrumentSelectionManager"></param>
        /// <param name="instrumentSelectionSupport"></param>
        /// <param name="temporarySessionManager"></param>
        /// <param name="fittingSupport"></param>
        /// <param name="viewModelSupport"></param>
        /// <param name="stringResolver"></param>
        [ImportingConstructor]
        public AcceptBimodalRemovalViewModel(
            Lazy<IInstrumentSelectionManager> instrumentSelectionManager,
            Lazy<IInstrumentSelectionSupport> instrumentSelectionSupport,
            Lazy<ITemporarySessionManager> temporarySessionManager,
            Lazy<IFittingSupport> fittingSupport,
            IViewModelSupport viewModelSupport,
            Lazy<IPhoenixStringResolver> stringResolver
        )
            : base(instrumentSelectionManager, instrumentSelectionSupport, temporarySessionManager, fittingSupport, viewModelSupport, stringResolver)
        {
        }

        /// <summary>
        /// This is the only override. Everything else, including how the dialog accepts or cancels,
        /// comes from the base view-model, and only the first message line differs.
        /// </summary>
        protected override string MessageLine1Key => "String.AcceptBimodalRemoval.Message.Line1";
    }
}
