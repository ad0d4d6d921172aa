using System;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support.Entertainment;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.GenieViews.Entertainment
{
    /// <summary>
    /// Registered as a single shared instance under both the entertainment view-controller contract
    /// and the module contract.
    /// </summary>
    [Export(typeof(IEntertainmentViewController), typeof(IPhoenixModule), IsSingleton = true)]
    public class EntertainmentModule : EntertainmentModuleBase
    {
        [ImportingConstructor]
        public EntertainmentModule(
            Lazy<IViewController> viewController,
            IModuleSupport moduleSupport,
            [Instance(IsOptional = true)] Lazy<ApplicationService.LoggingService.ILogging<EntertainmentModuleBase>> logging = null): base(viewController, moduleSupport, logging)
        {
        }

        public override void Initialize()
        {  
#if WINDOWS // the plain build holds no WPF views: the entertainment views are registered by the Windows build only
           // The UIFW feature toggle picks one of two view sets. Both branches must register the
           // same categories and factory key, because callers look views up by category and not by
           // view type.
           if ( IsFeatureEnabled(Configuration.FeatureToggles.FeatureName.UIFW))
           {
                Register<EntertainmentView>(EntertainmentCategory.AcousticKickstartStreaming);
                Register<EntertainmentView>(EntertainmentCategory.AcousticKickstartFileBased);
                Register<EntertainmentView>(EntertainmentCategory.Tone);
                Register<EntertainmentView>(EntertainmentCategory.SoundFile);

                // The factory key is the category name followed by "EntertainmentView". The view
                // model's EntertainmentKey is set to that same category name, so the key and the
                // view model stay in step.
                RegisterViewFactory<EntertainmentView, EntertainmentViewModel>(EntertainmentCategory.Entertainment + "EntertainmentView",
                    "ModalDialogRegion",
                    vm => vm.EntertainmentKey = EntertainmentCategory.Entertainment.ToString());
           }
           else
           {
                // These registrations match the UIFW branch line for line, with the older view
                // type. Adding a category on one side only leaves it unregistered when the toggle
                // is in the other state.
                Register<EntertainmentOldView>(EntertainmentCategory.AcousticKickstartStreaming);
                Register<EntertainmentOldView>(EntertainmentCategory.AcousticKickstartFileBased);
                Register<EntertainmentOldView>(EntertainmentCategory.Tone);
                Register<EntertainmentOldView>(EntertainmentCategory.SoundFile);
              
                RegisterViewFactory<EntertainmentOldView, EntertainmentViewModel>(EntertainmentCategory.Entertainment + "EntertainmentView",
                    "ModalDialogRegion",
                    vm => vm.EntertainmentKey = EntertainmentCategory.Entertainment.ToString());
           }
#endif
        }
    }
#if WINDOWS
    /// <summary>
    /// Interaction logic for EntertainmentOldView.xaml
    /// </summary>
    public partial class EntertainmentOldView : PhoenixDialogBase
    {
        public IRenderNotifier RenderNotifier { get; }

        public EntertainmentOldView()
        {
            InitializeComponent();
            // Created after InitializeComponent so that the notifier wraps a view whose content
            // has already been loaded.
            RenderNotifier = new DefaultRenderNotifier(this);
        }
    }

        /// <summary>
    /// Interaction logic for EntertainmentView.xaml
    /// </summary>
    public partial class EntertainmentView : PhoenixDialogBase
    {
        public IRenderNotifier RenderNotifier { get; }

        public EntertainmentView()
        {
            InitializeComponent();
            RenderNotifier = new DefaultRenderNotifier(this);
        }
    }
#endif
}
