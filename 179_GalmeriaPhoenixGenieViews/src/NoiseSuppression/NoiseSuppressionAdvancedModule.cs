/*
 * Registers the noise suppression views with their view models under fixed view names when the
 * module initializes. The LRManagement feature flag decides which view class each name gets: the
 * newer view types when it is on, the Old variants otherwise. Both branches register the same four
 * names with the same view model types, so code asking for a view by name works either way.
 */
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.Configuration.FeatureToggles;
using Galmeria.Phoenix.GenieViews.NoiseSuppressionAdvanced;
using Galmeria.Phoenix.GenieViews.NoiseSuppressionAdvancedNext;

namespace Galmeria.Phoenix.GenieViews.NoiseSuppression
{
    /// <summary>
    /// Exported as a singleton, so one shared module instance does the registrations.
    /// </summary>
    [Export(typeof(IPhoenixModule), IsSingleton = true)]
    public class NoiseSuppressionAdvancedModule : Module
    {
        /// <inheritdoc />
        [ImportingConstructor]
        public NoiseSuppressionAdvancedModule(IModuleSupport moduleSupport)
            : base(moduleSupport)
        {
        }

        /// <inheritdoc />
        public override void Initialize()
        {
            // The flag is read when Initialize runs; changing it later does not re-register these
            // views here.
            if (this.IsFeatureEnabled(FeatureName.LRManagement))
            {
                this.RegisterViewFactory<NoiseSuppressionBasic.NoiseSuppressionBasicView, NoiseSuppressionBasic.NoiseSuppressionBasicViewModel>("NoiseSuppressionBasicView");
                this.RegisterViewFactory<NoiseSuppressionAdvancedView, NoiseSuppressionAdvancedViewModel>("NoiseSuppressionAdvancedView");
                this.RegisterViewFactory<NoiseSuppressionAdvancedNextView, NoiseSuppressionAdvancedNextViewModel>("NoiseSuppressionAdvancedNextView");
                this.RegisterViewFactory<NoiseSuppressionAdvancedNextGen7View, NoiseSuppressionAdvancedNextGen7ViewModel>("NoiseSuppressionAdvancedNextGen7View");
            }
            else
            {
                // The basic view model is shared by both branches; only the view type differs.
                this.RegisterViewFactory<NoiseSuppressionBasic.NoiseSuppressionBasicOldView, NoiseSuppressionBasic.NoiseSuppressionBasicViewModel>("NoiseSuppressionBasicView");
                this.RegisterViewFactory<NoiseSuppressionAdvancedViewOld, NoiseSuppressionAdvancedViewModel>("NoiseSuppressionAdvancedView");
                this.RegisterViewFactory<NoiseSuppressionAdvancedNextViewOld, NoiseSuppressionAdvancedNextViewModel>("NoiseSuppressionAdvancedNextView");
                this.RegisterViewFactory<NoiseSuppressionAdvancedNextGen7ViewOld, NoiseSuppressionAdvancedNextGen7ViewModel>("NoiseSuppressionAdvancedNextGen7View");
            }
        }
    }
}
