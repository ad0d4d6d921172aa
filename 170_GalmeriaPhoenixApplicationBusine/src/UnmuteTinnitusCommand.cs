#nullable enable
namespace Galmeria.Phoenix.Application.BusinessTierFacade {
  internal class UnmuteTinnitusCommand : MuteUnmuteTinnitusCommand {
    /// <summary>
    /// Returning false makes this command put the tinnitus sound back into the unmuted state.
    /// </summary>
    protected override bool IsMutedState => false;
    public override string Id => "UnmuteTinnitus";
  }
}
