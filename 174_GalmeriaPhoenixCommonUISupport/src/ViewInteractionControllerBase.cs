/*
 * Blocks and unblocks interaction on a set of views through the user interaction controller, with
 * subclasses supplying the view ids. Blocking happens synchronously on the caller's thread, while
 * unblocking is queued to the UI thread.
 */
using System;
using System.Collections.Generic;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.CommonUI;

using System.Windows.Threading;
namespace Galmeria.Phoenix.CommonUI.Support
{
   public abstract class ViewInteractionControllerBase : Module, IViewInteractionController
   {
      #region Private readonly fields

      private readonly Lazy<IUserInteractionController> userInteractionController;
      #endregion

      protected ViewInteractionControllerBase(Lazy<IUserInteractionController> userInteractionController,
                                              IModuleSupport moduleSupport) : base(moduleSupport)
      {
         this.userInteractionController = userInteractionController;
      }

      public override void Initialize()
      {
      }

      /// <inheritdoc />
      public void BlockInteraction()
      {
         foreach (var view in Views)
         {
            userInteractionController.Value.BlockView(view, null);
         }
      }

      /// <inheritdoc />
      public void UnblockInteraction()
      {
         // Posted to the UI synchronization context at normal priority, so the views are unblocked
         // later on the UI thread rather than inside the caller.
         UiSynchronizationContext.Post(() =>
         {
            foreach (var view in Views)
            {
               userInteractionController.Value.UnblockView(view, null);
            }
         }, DispatcherPriority.Normal);
      }

      /// <summary>
      /// Read again on every block and unblock, so both calls act on whatever views the subclass
      /// returns at that moment.
      /// </summary>
      protected abstract IEnumerable<string> Views { get; }
   }
}
