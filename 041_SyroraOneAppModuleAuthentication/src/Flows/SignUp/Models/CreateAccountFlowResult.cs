using System;

namespace Syrora.OneApp.Module.Authentication.Core.Flows.SignUp.Models
{
    /// <summary>
    /// Enum of flow progress results.
    /// </summary>
    public enum CreateAccountFlowResult
    {
        /// <summary>
        /// Result of create account with invalid email.
        /// </summary>
        InvalidEmail = 0,

        /// <summary>
        /// Result of success internal login.
        /// </summary>
        AccountCreatedInternal = 1,

        /// <summary>
        /// Result of success social login.
        /// </summary>
        AccountCreatedWithSocialMedia = 2,

        /// <summary>
        /// Result of account exist.
        /// </summary>
        AccountExist = 3,

        /// <summary>
        /// Result of password reset send.
        /// </summary>
        PasswordResetSend = 4,

        /// <summary>
        /// Result of unknown flow.
        /// </summary>
        Unknown = 5
    }
}
