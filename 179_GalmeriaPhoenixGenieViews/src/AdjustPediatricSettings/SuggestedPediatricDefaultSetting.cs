/*
 * Carries one trimmer's name, current and prescribed values, and program slot from the module to a
 * data item.
 */
using Galmeria.Phoenix.BusinessLogic;

namespace Galmeria.Phoenix.GenieViews.AdjustPediatricSettings
{
	public class SuggestedPediatricDefaultSetting
	{
		public string TrimmerName { get; set; }

		public string TrimmerValue { get; set; }

		public string TrimmerNewValue { get; set; }

		public ProgramSlot Slot { get; set; }
	}
}
