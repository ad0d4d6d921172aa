/*
 * Notified when entering a step, with the previous name, and when leaving, with the target.
 */
namespace Galmeria.Phoenix.CommonUI
{
    public interface IStepNavigationAware
    {
        void OnStepEnter(string previousStepName);
        void OnStepExit(string targetStepName);
    }
}
