using System;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Preferences;
using Galmeria.Phoenix.CommonUI.Support.AudiogramSupport;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.GenieViews.AudiogramSelector
{
    /// <summary>
    /// The brand's audiogram selector module over the shared module of 179 (no concrete module of it was held): the
    /// selector shows the air-conduction audiograms.
    /// </summary>
    [Export(typeof(IPhoenixModule), IsSingleton = true)]
    public class AudiogramSelectorGenieModule : AudiogramSelectorModule
    {
        [ImportingConstructor]
        public AudiogramSelectorGenieModule(Lazy<IPreferenceManager> preferenceManager, IModuleSupport moduleSupport)
            : base(preferenceManager, moduleSupport)
        {
        }

        protected override AudiogramType SupportedCurve => AudiogramType.Ac;
    }
}
