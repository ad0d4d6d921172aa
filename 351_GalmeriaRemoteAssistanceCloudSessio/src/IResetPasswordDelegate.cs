namespace Galmeria.RemoteAssistance.CloudSessionInterface
{
    /// <summary>
    /// Called when the user asked to reset the password during sign-in.
    /// </summary>
    public interface IResetPasswordDelegate
    {
        void OnResetPasswordRequested();
    }
}
