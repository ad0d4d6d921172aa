/*
 * Registers the instrument selection screen for the main region. A feature toggle chooses between
 * two view classes, and both use the same Genie view model. Each time the registered callback
 * receives a view model, it hands over the instrument selection held in lastSelectedInstruments
 * and clears the field at once. It clears the field again when that view model closes, so a stored
 * selection reaches only the next view created.
 */
using System;
using System.Linq;
using System.Xaml;
// using Galmeria.Phoenix.ApplicationService.ApplicationSettingsInterface;
// using Galmeria.Phoenix.ApplicationService.LoggingService.ActiveDirectoryIntegration;
using Galmeria.Phoenix.ApplicationService.UsageLoggingServiceInterface;
using Galmeria.Phoenix.BusinessLogic.AcousticsManager;
// using Galmeria.Phoenix.BusinessLogic.BusinessLogicCore;
using Galmeria.Phoenix.BusinessLogic.ClientManager;
using Galmeria.Phoenix.BusinessLogic.DetectConnectManager;
using Galmeria.Phoenix.BusinessLogic.FeedbackIndicatorManager;
using Galmeria.Phoenix.BusinessLogic.FeedbackLimitManager;
using Galmeria.Phoenix.BusinessLogic.FeedbackMeasurementManager;
using Galmeria.Phoenix.BusinessLogic.IndicatorDemonstrationManager;
using Galmeria.Phoenix.BusinessLogic.InSituAudiometryManager;
using Galmeria.Phoenix.BusinessLogic.InstrumentSelectionManager;
using Galmeria.Phoenix.BusinessLogic.ProgramManager;
using Galmeria.Phoenix.BusinessLogic.ResponseManager;
using Galmeria.Phoenix.BusinessLogic.SessionManager;
using Galmeria.Phoenix.BusinessLogic.TrimmerManager;
using Galmeria.Phoenix.BusinessLogic.UndoRedoManager;
using Galmeria.Phoenix.Configuration.FeatureToggles;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.BusinessTierFacade;
// using Galmeria.Phoenix.Application.ExternalMeasurementManager;
// using Galmeria.Phoenix.Application.RemoteAssistance.Interface;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Preferences;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.CommonUI.Support.InSituAudiometry;
using Galmeria.Phoenix.CommonUI.Support.TransferSettings;
using Galmeria.Phoenix.CommonUI.Support.TransferSettings.UsageLogging;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.Composition;
// using Galmeria.Phoenix.Contracts;

namespace Galmeria.Phoenix.GenieViews.InstrumentSelection
{
    [Export(new Type[]{ typeof(IPhoenixModule) }, IsSingleton = true)]
    public class InstrumentSelectionGenieModule : InstrumentSelectionModule<InstrumentSelectionGenieViewModel> /* Make this a singelton module so that the value of lastSelectedInstruments can be kept. */
    {
        // All dependencies go straight to the base module unchanged. The preference manager and
        // view controller stay lazy, so they are resolved only when the base first uses them.
        [ImportingConstructor]
        public InstrumentSelectionGenieModule(Lazy<IPreferenceManager> preferenceManager, Lazy<IViewController> viewController, IModuleSupport moduleSupport)
            : base(preferenceManager, viewController, moduleSupport)
        {
            
        }

        public override void Initialize()
        {
            // The feature check runs once, when Initialize runs, after base initialization. Which
            // view class is registered is therefore fixed at that point and is not re-evaluated
            // each time a view is created.
            base.Initialize();

            if (IsFeatureEnabled(FeatureName.FittingInitialDataImprovement_1_2_Parallelization))
            {
                // Both branches register under the same view name, "InstrumentSelectionView", and
                // the same region. Only the view class differs, and the callback body is
                // identical.
                RegisterViewFactory<InstrumentSelectionView, InstrumentSelectionGenieViewModel>("InstrumentSelectionView", "MainRegion", (vm) =>
                {
                    // Copy last selection
                    Sideable<InstrumentKey> oldInstruments = lastSelectedInstruments;
                    // The copy must be taken before clearing, or Configure would always receive
                    // null. For example, if a selection was stored, the first view created gets
                    // it; a view created afterwards gets null unless the field has been set again
                    // in between.
                    lastSelectedInstruments = null; // only need to use it once.

                    // Reset the value if navigating away from this view
                    vm.Closed += (_, _) => { lastSelectedInstruments = null; };

                    // Then configure
                    vm.Configure(oldInstruments);
                });
            }
            else
            {
                // This branch is used when the parallelization toggle is off and registers the
                // older view class. It has the same hand-over and reset behaviour as the branch
                // above.
                RegisterViewFactory<InstrumentSelectionOldView, InstrumentSelectionGenieViewModel>("InstrumentSelectionView", "MainRegion", (vm) =>
                {
                    // Copy last selection
                    Sideable<InstrumentKey> oldInstruments = lastSelectedInstruments;
                    // As above, the stored selection is read once and cleared before Configure.
                    // This keeps a later view from reusing it.
                    lastSelectedInstruments = null; // only need to use it once.

                    // Reset the value if navigating away from this view
                    vm.Closed += (_, _) => { lastSelectedInstruments = null; };

                    // Then configure
                    vm.Configure(oldInstruments);
                });
            }
        }
    }
}
