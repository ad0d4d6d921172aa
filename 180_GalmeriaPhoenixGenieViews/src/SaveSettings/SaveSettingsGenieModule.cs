/*
 * Exports the save settings module as a singleton IPhoenixModule. The constructor forwards every
 * injected service to SaveSettingsModule in the same order, adding only the optional logger. The
 * one override fixes the options used to turn an instrument key into its localized name.
 */
using System;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic.AcousticsManager;
using Galmeria.Phoenix.BusinessLogic.DetectConnectManager;
using Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.AutoFit;
using Galmeria.Phoenix.BusinessLogic.InstrumentSelectionManager;
using Galmeria.Phoenix.BusinessLogic.Office;
using Galmeria.Phoenix.BusinessLogic.ProgramManager;
// using Galmeria.Phoenix.BusinessLogic.ProgramManager.Trimming;
using Galmeria.Phoenix.BusinessLogic.SessionManager;
using Galmeria.Phoenix.BusinessLogic.TrimmerManager;
using Galmeria.Phoenix.Configuration;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.CommonUI.Core;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.CommonUI.Support.FileFormat;
using Galmeria.Phoenix.CommonUI.Support.Tinnitus;
using Galmeria.Phoenix.Configuration.FeatureToggles;

namespace Galmeria.Phoenix.GenieViews.SaveSettings
{
    [Export(typeof(IPhoenixModule), IsSingleton = true)]
    public class SaveSettingsGenieModule : SaveSettingsModule
    {
        /// <summary>
        /// The logger is marked optional and defaults to null, in which case the base receives
        /// null. When a logger is supplied, reading its Value in the base call creates it during
        /// construction rather than on first use.
        /// </summary>
        [ImportingConstructor]
        public SaveSettingsGenieModule(
            Lazy<IOfficeLoggingDataManager> officeLoggingDataManager, 
            Lazy<IOfficeClientManager> officeClientManager,
            Lazy<IUsageLogger> usageLogger,
            Lazy<IProgramManager> programManager,
            Lazy<ITrimmerManager> trimmerManager,
            Lazy<IAcousticsManager> acousticsManager,
            Lazy<IUiResourceManager> uiResourceManager,
            Lazy<ITinnitusSupport> tinnitusSupport,
            Lazy<IViewController> viewController,
            Lazy<ISessionManager> sessionManager,
            Lazy<IMenuAndToolBarCommandManager> commandManager,
            Lazy<IConnectManager> connectManager,
            Lazy<IFittingSupport> fittingSupport,
            Lazy<IOfficeIntegrationModule> officeIntegrationModule,
            Lazy<ISelectionSupport> selectionSupport,
            Lazy<IPhoenixStringResolver> phoenixStringResolver,
            Lazy<IProgramInfoProvider> programInfoProvider,
            Lazy<IDisplayDateTimeProvider> displayDateTimeProvider,
            Lazy<IPerformanceEventLogging> performanceEventLogging,
            IModuleSupport moduleSupport,
                PdfFileLogic.Factory pdfFileLogicFactory,
            [Instance(IsOptional = true)] Lazy<ILogging<SaveSettingsGenieModule>> logging = null
            )
            : base(officeLoggingDataManager, 
                officeClientManager,
                usageLogger, 
                programManager, 
                trimmerManager, 
                acousticsManager, 
                uiResourceManager, 
                tinnitusSupport,
                viewController, 
                sessionManager, 
                commandManager, 
                connectManager, 
                fittingSupport, 
                officeIntegrationModule, 
                selectionSupport, 
                phoenixStringResolver, 
                programInfoProvider, 
                displayDateTimeProvider, 
                performanceEventLogging, 
                moduleSupport, 
                pdfFileLogicFactory,
                logging?.Value)
        {
        }

        /// <summary>
        /// Every instrument name this module asks for goes through the same fixed argument list,
        /// including the null second argument. Changing any of these values therefore changes every
        /// name the module produces.
        /// </summary>
        protected override string GetLocalizedInstrumentName(InstrumentKey instrument)
        {
            return InstrumentNameHelper.GetLocalizedInstrumentName(instrument, null, false, true, false, true, true, false);
        }
    }
}
