namespace Syrora.OneApp.Lib.User.Contracts.Authentication.Exception;

/// <summary>The identity service could not be reached.</summary>
public sealed class B2CServiceUnavailableException : System.Exception
{
    public B2CServiceUnavailableException(string message, System.Exception innerException)
        : base(message, innerException)
    {
    }
}

/// <summary>The sign-in through a social media provider did not complete.</summary>
public sealed class ExternalProviderException : System.Exception
{
    public ExternalProviderException(string message, System.Exception innerException)
        : base(message, innerException)
    {
    }
}

/// <summary>The user chose to reset their password during sign-in.</summary>
public sealed class ResetPasswordRequestedException : System.Exception
{
    public ResetPasswordRequestedException()
        : base("The user requested a password reset.")
    {
    }
}
