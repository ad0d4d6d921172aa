/*
 * Content of a coachmark: the target id, a header item and a content item.
 */
namespace Galmeria.Phoenix.CommonUI
{
    public interface ICoachmarkRequestData
    {
        string TargetId { get; }
        UIDataItem Header { get; }
        UIDataItem Content { get; }
    }
}
