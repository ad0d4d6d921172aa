/*
 * Data item holding a numeric value, its range and a HasValue flag, all kept in the inherited
 * backing-value store; nothing here keeps Value within range.
 */
namespace Galmeria.Phoenix.CommonUI
{
	public class ValueUIDataItem : UIDataItem
	{
		public bool HasValue
		{
			get => GetBackingValue<bool>();
			set => SetBackingValue(value);
		}

		public double MinValue
		{
			get => GetBackingValue<double>();
			set => SetBackingValue(value);
		}
		public double MaxValue
		{
			get => GetBackingValue<double>();
			set => SetBackingValue(value);
		}
		public double Value
		{
			get => GetBackingValue<double>();
			set => SetBackingValue(value);
		}
	}
}
