using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.GenieViews.PrintPreferences
{
    /// <summary>
    /// Represents the print preferences module.
    /// </summary>
    [Export(typeof(IPhoenixModule), IsSingleton = true)]
    public class PrintPreferencesModule : Module
    {
        /// <summary>
        /// Initializes a new instance of the PrintPreferencesModule class.
        /// </summary>
        /// <param name="moduleSupport">The module support.</param>
        [ImportingConstructor]
        public PrintPreferencesModule(IModuleSupport moduleSupport)
            : base(moduleSupport)
        {
        }

        /// <summary>
        /// Initializes this instance.
        /// </summary>
        public override void Initialize()
        {
            // Registers the print panel into the same preference region as the other panels, under
            // the view name "PrintPreferencesView".
            RegisterViewFactory<PrintPreferencesView, PrintPreferencesViewModel>("PrintPreferencesView", "PreferencePanelRegion");
        }
    }
}
