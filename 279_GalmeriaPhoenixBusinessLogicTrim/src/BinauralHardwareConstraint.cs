/*
 * Lists the binaural hardware constraint values, numbered from zero.
 */
namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine {
    public enum BinauralHardwareConstraint {
        WL = 0,

        WLWithMasterDisabled,

        NoWL,
        NoWLWithBroadcasting,
        None,
    }
}
