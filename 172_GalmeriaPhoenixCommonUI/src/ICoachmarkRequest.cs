/*
 * A coachmark request: its data, plus the command that closes the coachmark.
 */
namespace Galmeria.Phoenix.CommonUI
{
    public interface ICoachmarkRequest
    {
        ICoachmarkRequestData Data { get; }
        IUICommand CloseCoachmarkCommand { get; }
    }
}
