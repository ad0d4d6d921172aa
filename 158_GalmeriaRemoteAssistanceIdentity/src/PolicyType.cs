/*
 * Holds the same flows as Policy plus B2BC2C; the first five members share Policy's numbers, and
 * Last is 6.
 */
namespace Galmeria.RemoteAssistance.IdentityClientInterface
{
    /// <summary>
    /// <since-version>5.0.0.0</since-version>
    /// </summary>
    public enum PolicyType
    {
        SignIn,
        SignUp,
        ResetPassword,
        EditProfile,
        InvitationFlowPolicy,
        B2BC2C,
        Last
    }
}
