/*
 * Binds the local-controls logic to the local mute enable register and its binaural mute
 * counterpart.
 */
namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine.TrimmerValidation;

using Galmeria.Phoenix.Composition;

[Export(typeof(ITrimmersValidation), IsSingleton = true)]
internal class MuteOnOffValidation : LocalControlsValidationBase
{
    [ImportingConstructor]
    public MuteOnOffValidation()
        : base("MuteOnOffValidation", "LocalMuteEnable", "BinauralMuteControl", "BinauralMuteOnOff")
    { }
}
