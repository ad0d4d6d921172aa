/*
 * Enumerates kneepoint handling choices; LeaveAsIs aliases NoChange (0), and UseChannelLevel is 2.
 */
namespace Galmeria.Phoenix.BusinessLogic.ResponseEngine
{
    internal enum ChangeKneepointType
    {
        NoChange,
        UseOverallLevel,
        // Names callers use
        LeaveAsIs = NoChange,
        UseChannelLevel = 2,
    }
}
