/*
 * Lists identity policy flows, of which only the first three map to policy names.
 */
namespace Syrora.OneApp.Lib.User.Authentication.Identity
{
    internal enum PolicyType
    {
        SignIn,
        SignUp,
        ResetPassword,
        EditProfile,
        InvitationFlowPolicy
    }
}
