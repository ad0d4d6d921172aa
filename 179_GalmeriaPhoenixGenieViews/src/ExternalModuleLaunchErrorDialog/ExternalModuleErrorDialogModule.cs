/*
 * Registers the external-module error dialog as a view factory when this singleton module
 * initializes, pairing its view with its view model in the modal dialog region.
 */
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.GenieViews.ExternalModuleLaunchErrorDialog
{
	[Export(typeof(IPhoenixModule), IsSingleton = true)]
	public sealed class ExternalModuleErrorDialogModule : Module
	{
		[ImportingConstructor]
		public ExternalModuleErrorDialogModule(IModuleSupport moduleSupport) : base(moduleSupport)
		{
		}

		public override void Initialize()
		{
			// RemLauncherViewModel asks the confirmation service for this same view name, so the
			// two strings must match.
			RegisterViewFactory<ExternalModuleErrorDialogView, ExternalModuleErrorDialogViewModel>("ExternalModuleErrorDialogView", "ModalDialogRegion");
		}
	}
}
