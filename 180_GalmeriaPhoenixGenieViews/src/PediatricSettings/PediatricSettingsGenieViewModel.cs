/*
 * Lets the container build the shared pediatric settings view model for this brand. The subclass
 * adds no members, so all behaviour comes from the base, and the importing constructor passes
 * every dependency straight through to it. The export is not a singleton, so each import gets a
 * new instance with its own state.
 */
using System;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.BusinessLogic.ClientManager;
using Galmeria.Phoenix.BusinessLogic.Office;
using Galmeria.Phoenix.BusinessLogic.ProgramManager;
using Galmeria.Phoenix.BusinessLogic.TrimmerManager;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Preferences;
using Galmeria.Phoenix.CommonUI.Support;

namespace Galmeria.Phoenix.GenieViews.PediatricSettings
{
    /// <summary>
    /// The brand's pediatric settings view model, the type argument of <see cref="PediatricSettingsGenieModule"/>: the
    /// shared view model as it is.
    /// </summary>
    [Export(typeof(PediatricSettingsGenieViewModel), IsSingleton = false)]
    public class PediatricSettingsGenieViewModel : PediatricSettingsViewModel
    {
        /// <summary>
        /// The fourteen arguments reach the base in the order they arrive here, so any change to
        /// the base constructor's parameters must be made in both lists. Twelve services come in as
        /// Lazy and are resolved only when their Value is first read. The view-model support and
        /// the side factory are passed on directly.
        /// </summary>
        [ImportingConstructor]
        public PediatricSettingsGenieViewModel(Lazy<IProgramManager> programManager, Lazy<ITrimmerManager> trimmerManager, Lazy<IClinicalDataManager> clinicalDataManager, Lazy<IOfficeClientManager> officeClientManager, Lazy<IConfirmationService> confirmationService, Lazy<INavigationControl> organizerAndTaskPane, IViewModelSupport viewModelSupport, Lazy<IFittingSupport> fittingSupport, Lazy<ISelectionSupport> selectionSupport, Lazy<IProgramInfoProvider> programInfoProvider, Lazy<INoiseSuppressionSupport> noiseSuppressionSupport, PediatricsSettingsSide.Factory pediatricsSettingsSideFactory, Lazy<ISortingService> sortingService, Lazy<IPreferenceManager> preferenceManager)
            : base(programManager, trimmerManager, clinicalDataManager, officeClientManager, confirmationService, organizerAndTaskPane, viewModelSupport, fittingSupport, selectionSupport, programInfoProvider, noiseSuppressionSupport, pediatricsSettingsSideFactory, sortingService, preferenceManager)
        {
        }
    }
}
