/*
 * Backs a dialog reporting that the remote-assistance region is missing. Initialize sets its title
 * and info label keys, and its single command turns remote assistance off through the state
 * controller. TryClose always lets the dialog close, with a positive result.
 */
using System;

using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.RemoteAssistance.StateController;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.Application.RemoteAssistance.Views.HcpMissingRegion
{
   [Export(typeof (HcpMissingRegionViewModel))]
   public class HcpMissingRegionViewModel : PhoenixViewModelBase
   {
      private readonly Lazy<IRemoteAssistanceStateController> remoteAssistanceStateController;
      private readonly Lazy<IPhoenixStringResolver>           phoenixStringResolver;

      [ImportingConstructor]
      public HcpMissingRegionViewModel(IViewModelSupport             viewModelSupport,
                                       Lazy<IRemoteAssistanceStateController> remoteAssistanceStateController,
                                       Lazy<IPhoenixStringResolver>  phoenixStringResolver   )
         : base(viewModelSupport)
      {
         this.remoteAssistanceStateController = remoteAssistanceStateController;
         this.phoenixStringResolver           = phoenixStringResolver;
      }

      public override void Initialize(object state)
      {
         base.Initialize(state);
         HeaderText.LabelKey = "String.Ra.RegionMissing.Title";
         InfoText.LabelKey   = "String.Ra.RegionMissing";
      }

      protected override void AddCommands()
      {
         base.AddCommands();
         // The command is always enabled. Pressing it turns remote assistance off through the
         // lazily resolved controller.
         CloseCommand             = new UICommand(Close, () => true) { Id = "ResetPassword.CloseButton", LabelKey = "String.Ra.Communicator.ResetPassword.Close" };
      }

      public IUICommand CloseCommand  { get; private set; }
      public   UIDataItem      HeaderText           { get; } = new UIDataItem();
      public   UIDataItem      InfoText             { get; } = new UIDataItem();

      #region Private commands and methods

      private void Close()
      {
         remoteAssistanceStateController.Value.TurnOff();
      }

      #endregion Private commands and methods

	   /// <summary>
	   /// Closing is never blocked: DialogResult is set to true and true is returned. TurnOff is
	   /// not called on this path, so only the command switches remote assistance off.
	   /// </summary>
	   public override bool TryClose()
	   {
		   DialogResult = true;
		   return true;
	   }
   }
}
