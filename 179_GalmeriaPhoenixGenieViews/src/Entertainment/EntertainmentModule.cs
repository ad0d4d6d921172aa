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
                Register<EntertainmentView>(EntertainmentCategory.SwitchClient);
                Register<EntertainmentView>(EntertainmentCategory.Disconnecting);
                Register<EntertainmentView>(EntertainmentCategory.VerifitCommunicating);
                Register<EntertainmentView>(EntertainmentCategory.AutoFitCommunicating);

                // The factory key is the category name followed by "EntertainmentView". The view
                // model's EntertainmentKey is set to that same category name, so the key and the
                // view model stay in step.
                RegisterViewFactory<EntertainmentView, EntertainmentViewModel>(EntertainmentCategory.Entertainment + "EntertainmentView",
                    "ModalDialogRegion",
                    vm => vm.EntertainmentKey = EntertainmentCategory.Entertainment.ToString());

                // The in-situ exit guard shows this one as a dialog with no IShouldClose and closes it
                // by name, so it is registered as the Entertainment view is, not through Register.
                RegisterViewFactory<EntertainmentView, EntertainmentViewModel>("ExitInSituModeEntertainmentView",
                    "ModalDialogRegion",
                    vm => vm.EntertainmentKey = EntertainmentCategory.ExitInSituMode.ToString());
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
                Register<EntertainmentOldView>(EntertainmentCategory.SwitchClient);
                Register<EntertainmentOldView>(EntertainmentCategory.Disconnecting);
                Register<EntertainmentOldView>(EntertainmentCategory.VerifitCommunicating);
                Register<EntertainmentOldView>(EntertainmentCategory.AutoFitCommunicating);
              
                RegisterViewFactory<EntertainmentOldView, EntertainmentViewModel>(EntertainmentCategory.Entertainment + "EntertainmentView",
                    "ModalDialogRegion",
                    vm => vm.EntertainmentKey = EntertainmentCategory.Entertainment.ToString());

                RegisterViewFactory<EntertainmentOldView, EntertainmentViewModel>("ExitInSituModeEntertainmentView",
                    "ModalDialogRegion",
                    vm => vm.EntertainmentKey = EntertainmentCategory.ExitInSituMode.ToString());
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
