using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.Configuration.FeatureToggles;

namespace Galmeria.Phoenix.GenieViews.Acoustics {
    /// <summary>
    /// Represents an instance of <see cref="AcousticsModule"/>
    /// </summary>
    [Export(typeof(IPhoenixModule), IsSingleton = true)]
    public class AcousticsModule : Module {

        /// <summary>
        /// Initializes a new instance of the <see cref="AcousticsModule"/> class.
        /// </summary>
        /// <param name="moduleSupport">A proxy for <see cref="IModuleSupport"/>.</param>
        [ImportingConstructor()]
        public AcousticsModule(IModuleSupport moduleSupport) : base(moduleSupport) {
        }

        /// <summary>
        /// Initializes the <see cref="AcousticsModule"/> and registers view factories.
        /// </summary>
        public override void Initialize() {
            // Both branches register under the same view name and region with the same view model,
            // so the flag only selects which view is shown.
            if (this.IsFeatureEnabled(FeatureName.ReSoate)) {
                this.RegisterViewFactory<AcousticsView, AcousticsViewModel>(
                    "AcousticsView",
                    "MainRegion",
                    null);
            }
            else {
                this.RegisterViewFactory<AcousticsOldView, AcousticsViewModel>(
                    "AcousticsView",
                    "MainRegion",
                    null);
            }
        }
    }
}
