/*
 * Supplies an IFittingCurveDataProviderFactory export by subclassing
 * FittingCurveDataProviderFactory without adding any members of its own. The constructor takes
 * twenty dependencies and forwards every one, in the same order, to the base constructor. Nineteen
 * of them arrive wrapped in Lazy<T>, which defers obtaining each service until its Value is read.
 * Only the AudiogramDataProvider.Factory delegate is passed directly.
 */
using System;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic.ClientManager;
using Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.AutoFit;
using Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.Verifit;
using Galmeria.Phoenix.BusinessLogic.Office;
using Galmeria.Phoenix.BusinessLogic.ProgramManager;
using Galmeria.Phoenix.BusinessLogic.ResponseManager;
using Galmeria.Phoenix.BusinessLogic.TrimmerManager;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Preferences;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.CommonUI.Support.AutoFit;
using Galmeria.Phoenix.CommonUI.Support.Tinnitus;
using Galmeria.Phoenix.Configuration.FeatureToggles;
using Galmeria.Phoenix.GenieViews.Preferences;

namespace Galmeria.Phoenix.GenieViews.FittingGraph
{
    /// <summary>
    /// Exported under the IFittingCurveDataProviderFactory contract with IsSingleton set to true,
    /// the same setting the modules in these files use.
    /// </summary>
    [Export(typeof(IFittingCurveDataProviderFactory), IsSingleton = true)]
    public class FittingCurveDataProviderFactoryGenie : FittingCurveDataProviderFactory
    {
        [ImportingConstructor]
#pragma warning disable HAA0101 // Array allocation for params parameter
        public FittingCurveDataProviderFactoryGenie(Lazy<IAutoFitManager> autoFitManager,
            Lazy<IFeedbackSourceCache> feedbackLimitSourceCache,
            Lazy<IPreviousFeedbackLimitCache> previousFeedbackLimitCache,
            Lazy<ITrimmerManager> trimmerManager,
            Lazy<ITinnitusSupport> tinnitusSupport,
            Lazy<IResponseManager> responseManager,
            Lazy<IPreferenceManager> preferenceManager,
            Lazy<IAutoFitPreferenceManager> autoFitPreferenceManager,
            Lazy<IOfficeClientManager> officeClientManager,
            Lazy<IClinicalDataManager> clientDataManager,
            Lazy<IAudiogramGraphConfig> audiogramGraphConfig,
            Lazy<ITemporarySessionManager> temporarySessionManager,
            Lazy<IFittingSupport> fittingSupport,
            Lazy<IClfsManager> clfsManager,
            Lazy<ITechnicalSettingsManager> technicalSettingsManager,
            Lazy<IFrequencyLoweringTrimmerHelper> frequencyLoweringTrimmerHelper,
            Lazy<IDisplayDateTimeProvider> displayDateTimeProvider,
            Lazy<IHighlightedAreaCurveCache> selectedRangeCache,
            Lazy<IQueryFeatureTogglesConfiguration> featureToggles,
            AudiogramDataProvider.Factory audiogramDataProviderFactory)
#pragma warning restore HAA0101 // Array allocation for params parameter
            : base(autoFitManager,
                   feedbackLimitSourceCache,
                   previousFeedbackLimitCache,
                   trimmerManager,
                   tinnitusSupport,
                   responseManager,
                   preferenceManager,
                   autoFitPreferenceManager,
                   officeClientManager,
                   clientDataManager,
                   audiogramGraphConfig,
                   temporarySessionManager,
                   fittingSupport,
                   clfsManager,
                   technicalSettingsManager,
                   frequencyLoweringTrimmerHelper,
                   displayDateTimeProvider,
                   selectedRangeCache,
                   featureToggles,
                   audiogramDataProviderFactory)
        {
        }
    }
}
