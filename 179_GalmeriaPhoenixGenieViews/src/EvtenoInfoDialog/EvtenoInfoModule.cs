using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.BusinessLogic.SessionManager;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.GenieViews.EvtenoInfoDialog
{
    /// <summary>
    /// Represents the EvtenoInfo module of the Phoenix application.
    /// </summary>
    [Export(typeof(IPhoenixModule), IsSingleton = true)]
    public class EvtenoInfoModule : Module
    {
        /// <summary>
        /// Stays null until the first status event arrives; opening the dialog before then makes
        /// Configure throw.
        /// </summary>
        private EvtenoInfo evtenoInfo;

        /// <summary>
        /// Initializes a new instance of the EvtenoInfoModule class.
        /// </summary>
        /// <param name="moduleSupport">The module support.</param>
        [ImportingConstructor]
        public EvtenoInfoModule(IModuleSupport moduleSupport)
            : base(moduleSupport)
        {
        }

        /// <summary>
        /// Initializes this instance.
        /// </summary>
        public override void Initialize()
        {
            // The configure lambda reads the field when the view is created, not at registration,
            // so the dialog shows the latest status received.
            RegisterViewFactory<EvtenoInfoView, EvtenoInfoViewModel>("EvtenoInfoDialog",
                "ModalDialogRegion",
                vm => vm.Configure(evtenoInfo));

            // Status events are delivered on the GUI thread, so the field is written on the same
            // thread that builds the dialog and needs no locking.
            SubscribeToEvent<EvtenoStatusEvent>(OnEvtenoStatusChanged, EventThread.GUI);
        }

        private void OnEvtenoStatusChanged(EvtenoStatusEvent e)
        {
            evtenoInfo = e.EvtenoInfo;
        }
    }
}
