/*
 * Adds one piece to the shared CROS support base: a check of whether navigation currently sits at
 * the instrument selection step. Every other dependency is forwarded unchanged to the base.
 */
using Galmeria.Phoenix.BusinessLogic.InstrumentSelectionManager;
using Galmeria.Phoenix.BusinessLogic.InstrumentSelectionManager.Cros;
using Galmeria.Phoenix.BusinessLogic.SessionManager;
using Galmeria.Phoenix.BusinessLogic.TrimmerManager;
using Galmeria.Phoenix.CommonUI;
// using Galmeria.Phoenix.CommonUI.ApplicationCore;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.Composition;
using System;

namespace Galmeria.Phoenix.GenieViews
{
    [Export(new Type[] { typeof(ICROSSupport), typeof(IPhoenixModule) }, IsSingleton = true)]
    public class CROSSupport : CROSSupportBase
    {
        [ImportingConstructor]
        public CROSSupport(IModuleSupport moduleSupport,
            Lazy<ITrimmerManager> trimmerManager,
            Lazy<IFittingSupport> fittingSupport,
            Lazy<ISelectionSupport> selectionSupport,
            Lazy<ICROSManager> crosManager,           
            Lazy<IInstrumentSelectionManager> instrumentSelectionManager,
            Lazy<ISessionManager> sessionManager,
            Lazy<INavigationControl> navigationControl) 
            : base(moduleSupport, trimmerManager, fittingSupport, selectionSupport, crosManager, instrumentSelectionManager, sessionManager)
        {
		    // Held lazily, so navigation control is resolved only when IsAtSelectionStep is first
		    // read.
		    this.navigationControl = navigationControl;
		}

        // A null Value makes the comparison false, so this is true only when OrganizerStep equals
        // "InstrumentStep" exactly, ordinal and case-sensitive.
        protected override bool IsAtSelectionStep => navigationControl.Value?.OrganizerStep == "InstrumentStep";

        private readonly Lazy<INavigationControl> navigationControl;
    }
}
