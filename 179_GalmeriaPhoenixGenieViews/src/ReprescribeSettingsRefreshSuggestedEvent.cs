/*
 * Published by SettingsReprescriber, which sets only NewReprescriptionCases, when a
 * non-cancellable request arrives during a non-cancellable dialog.
 */
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.BusinessLogic;

namespace Galmeria.Phoenix.GenieViews
{
	public class ReprescribeSettingsRefreshSuggestedEvent : PhoenixEvent<ReprescribeSettingsRefreshSuggestedEvent>
	{
		public ReprescriptionCases NewReprescriptionCases { get; set; }

		public ReprescriptionCases RemovedReprescriptionCases { get; set; }
	}
}
