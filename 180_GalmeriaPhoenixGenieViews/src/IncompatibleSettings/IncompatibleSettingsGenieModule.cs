using System;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.CommonUI.Support.ConnectDetect;

namespace Galmeria.Phoenix.GenieViews.IncompatibleSettings
{
    /// <summary>
    /// The brand's incompatible-settings module: the user's side of the binaural conflicts the connect flow's decision collector
    /// (174 ConnectFlowDecisionsCollector) asks for, over the shared module of 179 (no concrete module of it was held).
    /// </summary>
    [Export(new[] { typeof(IBinauralSettingsDecisionCollector), typeof(IPhoenixModule) }, IsSingleton = true)]
    public class IncompatibleSettingsGenieModule : IncompatibleSettingsModule
    {
        [ImportingConstructor]
        public IncompatibleSettingsGenieModule(
            Lazy<IBinauralConflictsPreProcessor> incompatibilityDetector,
            Lazy<IFittingSupport> fittingSupport,
            IModuleSupport moduleSupport)
            : base(incompatibilityDetector, fittingSupport, moduleSupport)
        {
        }
    }
}
