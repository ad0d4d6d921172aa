/*
 * Registry of coachmarks and of their targets, keyed by string id; the TryGet methods report
 * whether an id is known.
 */
namespace Galmeria.Phoenix.CommonUI
{
    public interface ICoachmarkRegistry
    {
        void AddCoachmark(string id, ICoachmarkControl coachmark);

        /// <summary>
        /// Removal takes an object rather than an id, so callers pass the instance itself.
        /// </summary>
        void RemoveCoachmark(object coachmark);

        bool TryGetCoachmark(string id, out ICoachmarkControl coachmark);

        void AddCoachmarkTarget(string id, ICoachmarkTargetControl coachmarkTarget);

        void RemoveCoachmarkTarget(object coachmarkTarget);

        bool TryGetCoachmarkTarget(string id, out ICoachmarkTargetControl coachmarkTarget);
    }
}
