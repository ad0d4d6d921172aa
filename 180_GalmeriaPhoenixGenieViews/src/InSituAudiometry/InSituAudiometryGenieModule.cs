using System;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.BusinessLogic.InSituAudiometryManager;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.GenieViews.InSituAudiometry;

namespace Galmeria.Phoenix.GenieViews.InSituAudiometry
{
    /// <summary>
    /// A singleton module. All work is in the generic base, typed to the Genie in-situ audiometry view model (as the
    /// feedback manager's Genie module).
    /// </summary>
    [Export(new[] { typeof(IPhoenixModule) }, IsSingleton = true)]
    public class InSituAudiometryGenieModule : InSituAudiometryModule<InSituAudiometryGenieViewModel>
    {
        [ImportingConstructor]
        public InSituAudiometryGenieModule(IModuleSupport moduleSupport,
            Lazy<IProvideFittingSession> provideFittingSession,
            Lazy<IInSituAudiometryManager> inSituAudiometryManager)
            : base(moduleSupport, provideFittingSession, inSituAudiometryManager)
        {
        }
    }
}
