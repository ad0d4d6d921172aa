/*
 * Requests a confirmation, and the flag chooses whether the dialog blocks.
 */
namespace Galmeria.Phoenix.Application.ApplicationCore
{
    public interface IInsituConfirmationService
    {
        void RequestConfirmation(bool blockingDialog);
    }
}
