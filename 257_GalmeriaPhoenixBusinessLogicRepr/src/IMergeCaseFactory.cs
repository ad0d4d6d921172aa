/*
 * Declares a factory that maps a represcription cause to a merge case.
 */
namespace Galmeria.Phoenix.BusinessLogic.ReprescribeEngine
{
    internal interface IMergeCaseFactory
    {
        DefaultMergeCase Map(ReprescriptionCause represcriptionCause, ReprescriptionOptions options, SessionData sessionData);
    }
}
