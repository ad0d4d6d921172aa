/*
 * Data item for a volume-style control: increase and decrease commands, a value with its range,
 * and availability and enabled flags, all kept in the inherited backing-value store. Nothing here
 * ties the commands to Value or keeps Value within the range.
 */
namespace Galmeria.Phoenix.CommonUI
{
	public class VolumeDataItem : UIDataItem
	{
		public IUICommand IncreaseCommand
		{
			get => GetBackingValue<IUICommand>();
			set => SetBackingValue(value);
		}

		public IUICommand DecreaseCommand
		{
			get => GetBackingValue<IUICommand>();
			set => SetBackingValue(value);
		}

		public double Value
		{
			get => GetBackingValue<double>();
			set => SetBackingValue(value);
		}

		public double MinimumValue
		{
			get => GetBackingValue<double>();
			set => SetBackingValue(value);
		}

		public double MaximumValue
		{
			get => GetBackingValue<double>();
			set => SetBackingValue(value);
		}

		/// <summary>
		/// Virtual, so a subclass can compute availability instead of using the stored flag.
		/// </summary>
		public virtual bool IsAvailable
		{
			get => GetBackingValue<bool>();
			set => SetBackingValue(value);
		}

		public bool IsEnabled
		{
			get => GetBackingValue<bool>();
			set => SetBackingValue(value);
		}
	}
}
