using System;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.Launcher;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.GenieViews.RemSettings
{
    /// <summary>
    /// The brand's real-ear measurement settings module over the shared module of 179 (no concrete module of it was held):
    /// the REM session support the REM tools' view models import. Its settings view shows the adaptation manager and the
    /// REM launcher (the brand registers both views) and its warnings as banners, as the brand's other warnings.
    /// </summary>
    [Export(typeof(IRemSessionSupport), typeof(IPhoenixModule), IsSingleton = true)]
    public class RemSettingsGenieModule : RemSettingsModule
    {
        [ImportingConstructor]
        public RemSettingsGenieModule(
            IModuleSupport moduleSupport,
            Lazy<IFittingSupport> fittingSupport,
            Lazy<IKnowConnectedSides> knowConnectedSides,
            Lazy<IRemSystemLauncher> remSystemLauncher,
            Lazy<IConfirmationService> confirmationService)
            : base(moduleSupport, fittingSupport, knowConnectedSides, remSystemLauncher, confirmationService)
        {
        }

        protected override bool ShowAdaptationManager => true;

        protected override bool ShowRemLauncherView => true;

        protected override bool UseNotificationBanners => true;
    }
}
