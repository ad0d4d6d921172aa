/*
 * Registers the wearing-time warning view and its view model under
 * "TinnitusWearingTimeWarningView" in "ModalDialogRegion", so it is shown as a modal dialog.
 */
using System.Windows;

using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.BusinessLogic.TrimmerManager;
using Galmeria.Phoenix.BusinessLogic.UndoRedoManager;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.Configuration.FeatureToggles;

namespace Galmeria.Phoenix.GenieViews.TinnitusWearingTimeWarning
{
    [Export(typeof(IPhoenixModule), IsSingleton = true)]
    public class TinnitusWearingTimeWarningModule : Module
    {
        [ImportingConstructor]
        public TinnitusWearingTimeWarningModule(IModuleSupport moduleSupport)
            : base(moduleSupport)
        {
        }

        /// <summary>
        /// The registered name is what callers use to open this dialog, so renaming it breaks those
        /// lookups.
        /// </summary>
        public override void Initialize() => RegisterViewFactory<TinnitusWearingTimeWarningView, TinnitusWearingTimeWarningViewModel>("TinnitusWearingTimeWarningView", "ModalDialogRegion");
    }
}
