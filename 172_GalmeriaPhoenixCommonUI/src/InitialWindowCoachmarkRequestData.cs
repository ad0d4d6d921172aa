/*
 * Initial-window text data: a target id plus header and content items built from label keys, with
 * every other UIDataItem property left at its default.
 */
namespace Galmeria.Phoenix.CommonUI;

public class InitialWindowCoachmarkRequestData : PhoenixLanguageAwareBase, ICoachmarkRequestData
{
	public string TargetId { get; set; }
	public UIDataItem Header { get; set; }

	public UIDataItem Content { get; set; }


	public InitialWindowCoachmarkRequestData(string targetId, string headerKey, string contentKey)
	{
		TargetId = targetId;
		Header = new UIDataItem
		{
			LabelKey = headerKey
		};
		Content = new UIDataItem
		{
			LabelKey = contentKey
		};
	}
}
