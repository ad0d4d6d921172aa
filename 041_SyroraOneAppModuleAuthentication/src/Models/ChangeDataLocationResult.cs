using System;

namespace Syrora.OneApp.Module.Authentication.Core.Models
{
    /// <summary>
    /// Enum of change data location result (go to sign in or sign out).
    /// </summary>
    public enum ChangeDataLocationResult
    {
        /// <summary>
        /// Zero is the default value, so an unset result reads as a failure rather than a success.
        /// </summary>
        SomethingWentWrong = 0,
        /// <summary>
        /// Result of success location change.
        /// </summary>
        SignInAfterChangeDataLocation = 1,

        /// <summary>
        /// Result of success location change, but sing out.
        /// </summary>
        DontSignIn = 2
    }
}
