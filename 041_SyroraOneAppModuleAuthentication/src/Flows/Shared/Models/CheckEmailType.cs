namespace Syrora.OneApp.Module.Authentication.Core.Flows.Shared.Models
{
    /// <summary>
    /// Enum of check type before have been navigated to Select Email (after email sent).
    /// </summary>
    public enum CheckEmailType
    {
        /// <summary>
        /// For cases when we need to navigated to SelectEmail without checking type.
        /// </summary>
        None = 0,

        /// <summary>
        /// For cases when we need to check Account Activation Mail.
        /// </summary>
        Activation = 1,

        /// <summary>
        /// For cases when we need to check Forgot Password Mail.
        /// </summary>
        Reset = 2,

        AlreadyRegistered = 3
    }
}
