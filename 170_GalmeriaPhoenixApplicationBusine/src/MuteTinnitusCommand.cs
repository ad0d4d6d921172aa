/*
 * Command variant that passes true as the muted state to the shared mute/unmute base.
 */
#nullable enable

namespace Galmeria.Phoenix.Application.BusinessTierFacade {
  internal class MuteTinnitusCommand : MuteUnmuteTinnitusCommand {
    protected override bool IsMutedState => true;
    public override string Id => "MuteTinnitus";
  }
}
