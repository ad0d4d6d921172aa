namespace Galmeria.Phoenix.CommonUI
{
	/// <summary>
	/// An entry of a compact list (the instrument selection's style list): a data item that can be greyed out.
	/// </summary>
	public class ListCompactDataItem : UIDataItem
	{
		public bool IsEnabled
		{
			get => GetBackingValue<bool>();
			set => SetBackingValue(value);
		}
	}
}
