/*
 * A coachmark that is shown for a request next to a target, and can be closed.
 */
namespace Galmeria.Phoenix.CommonUI
{
    public interface ICoachmarkControl
    {
        void Show(ICoachmarkRequest coachmarkRequest, ICoachmarkTargetControl coachmarkTargetControl);

        void Close();
    }
}
