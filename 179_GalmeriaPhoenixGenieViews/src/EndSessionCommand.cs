/*
 * UI command for ending a session; it passes its execute, can-execute and availability delegates
 * unchanged to UICommand.
 */
using System;
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews
{
   /// <summary>
   /// End session command.
   /// </summary>
   public class EndSessionCommand : UICommand
   {
      public EndSessionCommand(Action execute, Func<bool> canExecute, Func<bool> isAvailable) : base(execute, canExecute, isAvailable)
      {
      }
   }
}
