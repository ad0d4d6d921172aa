/*
 * Supplies the HI info view model for the acoustics drop-down panel on top of HIInfoViewModel,
 * passing every injected service except the represcriber to the base constructor. The represcriber
 * is held lazily and resolved only when a represcription runs, which asks the user to confirm
 * through a cancellable prompt. Initialization turns on the fitting-range graph after the base
 * setup, and the conflict-list update is replaced with a no-op.
 */
using System;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.CommonUI.Support.AcousticsPanel;
using static Galmeria.Phoenix.CommonUI.Support.AcousticsPanel.AcousticsFunctionsSideData; // its nested Factory delegate
using Galmeria.Phoenix.CommonUI.Support.TransferSettings;
// using Galmeria.Phoenix.BusinessLogic.ManualFittingManager; // no part holds it (ISettingsReprescriber is 179's)
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic.AcousticsManager;

namespace Galmeria.Phoenix.GenieViews.AcousticsDropDownPanel.HIInfo
{
	/// <summary>
	/// Not a singleton: each import receives its own view model instance.
	/// </summary>
	[Export(typeof(GenieHiInfoViewModel), IsSingleton = false)]
    public class GenieHiInfoViewModel : HIInfoViewModel
    {
        private readonly Lazy<ISettingsReprescriber> settingsReprescriber;

        [ImportingConstructor]
        public GenieHiInfoViewModel(Lazy<IAcousticsManager> acousticsManager
            , Lazy<INavigationManager> navigationManager
            , Lazy<ITemporarySessionManager> temporarySessionManager
            , IViewModelSupport viewModelSupport
            , Lazy<ISelectionSupport> selectionSupport
            , Lazy<IAcousticsChangeSupport> acousticsChangeHelper
            , Lazy<ISettingsReprescriber> settingsReprescriber
            , Lazy<ITransferSettingsTargetSessionManager> transferSettingsTargetSessionManager
            , Factory acousticsFunctionsSideDataFactory
            , Lazy<ICROSSupport> crosSupport
            ,[Instance(IsOptional = true)] Lazy<ILogging<GenieHiInfoViewModel>> logging = null
            )
            : base(acousticsManager
                  , navigationManager
                  , temporarySessionManager
                  , viewModelSupport
                  , selectionSupport
                  , acousticsChangeHelper
                  , transferSettingsTargetSessionManager
                  , acousticsFunctionsSideDataFactory
                  , crosSupport
                  , logging?.Value
                  )
        {
            // Stored without reading Value, so the represcriber is not created until
            // ExecuteReprescription needs it.
            this.settingsReprescriber = settingsReprescriber;
        }

        public override void Initialize()
        {
            base.Initialize();

            // Assigned after base.Initialize, so it overrides any value the base setup leaves.
            ShowFittingRangeGraph = true;
        }

        protected override void ExecuteReprescription(ReprescriptionCases represcriptionCases)
        {
            ReprescribeConfirmationConfig settings = new ReprescribeConfirmationConfig()
            {
                CanCancel = true,
                Cases = represcriptionCases
            };
            // The lazy represcriber is resolved here on first use and given the cancellable
            // config, with both remaining arguments passed as null.
            settingsReprescriber.Value.AskUserForReprescription(settings, null, null);
        }

        /// <summary>
        /// Empty override, so this view model builds no conflict list of its own.
        /// </summary>
        protected override void UpdateConflictList() { }
    }
}
