/*
 * Outcome values of a merge case: succeeded, failed or skipped.
 */
namespace Galmeria.Phoenix.BusinessLogic.ReprescribeEngine
{
    internal enum MergeCaseResult
    {
        Succeeded,
        Failed,
        Skipped
    }
}
