/*
 * Registers one shared beeps module with the composition container; it adds no behaviour and
 * passes its module support and spoken-notification package manager unchanged to the
 * audible-indicators base, typed to the beeps view model.
 */
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.BusinessLogic.IndicatorDemonstrationManager;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.GenieViews.ButtonsAndIndicators.Beeps;

[Export(typeof(IPhoenixModule), IsSingleton = true)]
public class BeepsGenieModule : AudibleIndicatorsModule<BeepsGenieViewModel>
{
    [ImportingConstructor]
    public BeepsGenieModule(IModuleSupport moduleSupport, ISpokenNotificationDduPackageManager spokenNotificationDduPackageManager)
        : base(moduleSupport, spokenNotificationDduPackageManager)
    { }
}
