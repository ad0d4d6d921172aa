/*
 * Names the policy flows, with Last after them: SignIn is 0 and Last is 5, the count of the flows.
 */
namespace Galmeria.RemoteAssistance.IdentityClientInterface
{
    /// <summary>
    /// <since-version>5.0.0.0</since-version>
    /// </summary>
    public enum Policy
    {
        SignIn,
        SignUp,
        ResetPassword,
        EditProfile,
        InvitationFlowPolicy,
        Last
    }
}
