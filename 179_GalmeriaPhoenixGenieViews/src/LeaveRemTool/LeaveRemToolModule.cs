/*
 * Exported singleton module that, on initialization, registers the leave-REM-tool dialog's view
 * and view model under one view name in the modal dialog region.
 */
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.GenieViews.LeaveRemTool
{
	[Export(typeof(IPhoenixModule), IsSingleton = true)]
	public class LeaveRemToolModule : Module
	{
		[ImportingConstructor]
		public LeaveRemToolModule(IModuleSupport moduleSupport)
			: base(moduleSupport) { }

		public override void Initialize()
		{
			RegisterViewFactory<LeaveRemToolView, LeaveRemToolViewModel>("LeaveRemToolView", "ModalDialogRegion");
		}
	}
}
