/*
 * Gives the container a concrete user instruction report view model to build. The report module
 * shown above pairs it with UserInstructionReportView under the name "UserInstructionView" in
 * "ReportRegion". The class adds no members of its own. Its importing constructor hands every
 * service and overview factory unchanged to the base, so the report's content, commands and
 * overviews all come from the base.
 */
using System;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.AcousticsManager;
using Galmeria.Phoenix.BusinessLogic.IndicatorDemonstrationManager;
using Galmeria.Phoenix.BusinessLogic.InstrumentSelectionManager;
using Galmeria.Phoenix.BusinessLogic.Office;
using Galmeria.Phoenix.BusinessLogic.ProgramManager;
using Galmeria.Phoenix.BusinessLogic.TrimmerManager;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.CommonUI.Support.LocalControls;
using Galmeria.Phoenix.CommonUI.Support.Tinnitus;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.GenieViews.UserInstructionReport
{
    /// <summary>
    /// The brand's user instruction report view model (179's UserInstructionReportViewModel is abstract and no part held a concrete
    /// one; written as its neighbours ClientReportGenieViewModel and FastDataViewReportGenieViewModel derive from their 179 bases).
    /// </summary>
    [Export(typeof(UserInstructionReportGenieViewModel))]
    public class UserInstructionReportGenieViewModel : UserInstructionReportViewModel
    {
        /// <summary>
        /// All twenty-six arguments go to the base in the order they arrive here. Adding, removing
        /// or reordering a parameter of the base constructor means changing this signature and the
        /// base call together; otherwise the container can no longer build the report view model.
        /// Eighteen services come in as Lazy, so each one is resolved on the first read of its
        /// Value rather than when this view model is constructed. The view-model support and the
        /// seven overview factories are taken directly and passed on as they are.
        /// </summary>
        [ImportingConstructor]
        public UserInstructionReportGenieViewModel(
            IViewModelSupport viewModelSupport,
            Lazy<IOfficeClientManager> clientManager,
            Lazy<IInstrumentSelectionManager> instrumentSelectionManager,
            Lazy<ISelectionSupport> selectionSupport,
            Lazy<IFittingSupport> fittingSupport,
            Lazy<ITemporarySessionManager> temporarySessionManager,
            Lazy<ITrimmerManager> trimmerManager,
            Lazy<IAcousticsManager> acousticsManager,
            Lazy<IProgramManager> programManager,
            Lazy<IProgramChangeInfoSupport> programChangeInfoSupport,
            Lazy<ICustomLabels> customLabels,
            Lazy<ITinnitusSupport> tinnitusSupport,
            Lazy<IFrequencyLoweringTrimmerHelper> frequencyLoweringTrimmerHelper,
            Lazy<ISortingService> sortingService,
            Lazy<IPhoenixStringResolver> stringResolver,
            Lazy<IConfigurationManagerSupport> configurationManagerSupport,
            Lazy<IProgramInfoProvider> programInfoProvider,
            Lazy<ILocalControlsSupport> localControlsSupport,
            Lazy<ISpokenNotificationManager> spokenNotificationManager,
            VolumeControlReportOverview.Factory volumeControlReportOverviewFactory,
            ProgramSwitchReportOverview.Factory programSwitchReportOverviewFactory,
            MuteReportOverview.Factory muteOverviewFactory,
            ShutdownReportOverview.Factory shutdownOverviewFactory,
            AnswerCallControlReportOverview.Factory answerCallControlReportOverviewFactory,
            RejectCallControlReportOverview.Factory rejectOrEndCallControlReportOverviewFactory,
            TinnitusVolumeControlReportOverview.Factory tinnitusVolumeControlReportOverviewFactory)
            : base(viewModelSupport, clientManager, instrumentSelectionManager, selectionSupport, fittingSupport, temporarySessionManager, trimmerManager,
                acousticsManager, programManager, programChangeInfoSupport, customLabels, tinnitusSupport, frequencyLoweringTrimmerHelper, sortingService,
                stringResolver, configurationManagerSupport, programInfoProvider, localControlsSupport, spokenNotificationManager,
                volumeControlReportOverviewFactory, programSwitchReportOverviewFactory, muteOverviewFactory, shutdownOverviewFactory,
                answerCallControlReportOverviewFactory, rejectOrEndCallControlReportOverviewFactory, tinnitusVolumeControlReportOverviewFactory)
        {
        }
    }
}
