/*
 * Guard evaluation contract; the operator properties let callers build expressions in the form the
 * evaluator splits.
 */
namespace Galmeria.Phoenix.Application.StateMachineEngine
{
    interface IGuardEvaluator
    {
        bool EvaluateGuards(string guards, string[] fullPath);

        bool CheckForMultipleGuardCondition(string guardsIds, string conditionId);

        string OrOperator { get; }

        string AndOperator { get; }

    }
}
