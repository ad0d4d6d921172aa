/*
 * Confirmation dialog view model for the leave-REM-tool dialog, keeping base behavior except that
 * the cancel button is not hooked automatically.
 */
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.LeaveRemTool
{
	[Export(typeof(LeaveRemToolViewModel), IsSingleton = false)]
	public class LeaveRemToolViewModel : ConfirmationDialogViewModelBase
	{
		[ImportingConstructor]
		public LeaveRemToolViewModel(IViewModelSupport viewModelSupport)
			: base(viewModelSupport) { }

		protected override bool AutomaticallyHookCancelButton => false;
	}
}
