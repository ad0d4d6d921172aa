/*
 * During initialization, registers a command with id "OpenHelp" that forwards to the help manager.
 * Executing the command shows help for its parameter taken as a string, and CanShowHelp decides
 * whether it can run. A non-string or missing parameter becomes null, so ShowHelp looks up the
 * current view's help id.
 */
using System;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.CommonUI.Support.Help
{
	[Export(typeof(IPhoenixModule), IsSingleton = true)]
	public class HelpModule : Module
	{
		private readonly Lazy<IHelpManager> helpManager;

		[ImportingConstructor]
		public HelpModule(Lazy<IHelpManager> helpManager, IModuleSupport moduleSupport) : base(moduleSupport)
		{
			this.helpManager = helpManager;
		}

		public override void Initialize()
		{
			var showContextHelpCommand = new PhoenixCommand(
				this.ExecuteHelp,
				this.CanExecuteHelp)
			{
				Id = "OpenHelp"
			};

			this.RegisterCommand(showContextHelpCommand);
		}

		private void ExecuteHelp(object parameter)
		{
			this.helpManager.Value.ShowHelp(parameter as string);
		}

		private bool CanExecuteHelp(object parameter)
		{
			return this.helpManager.Value.CanShowHelp(parameter as string);
		}
	}
}
