/*
 * Trigger carrying an email string, which is set only in the constructor and stored without a null
 * check.
 */
namespace Galmeria.Phoenix.Application.RemoteAssistance.StateController.Triggers
{
    internal class SubmitEmailCommand
    {
        public string Email { get; private set;}

        public SubmitEmailCommand(string email)
        {
            Email = email;
        }
    }
}
