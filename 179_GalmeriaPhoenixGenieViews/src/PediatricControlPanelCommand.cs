using System;
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews
{
    /// <summary>
    /// UICommand subtype that adds no behaviour and passes its three delegates straight to the
    /// base.
    /// </summary>
    public class PediatricControlPanelCommand : UICommand
    {
        public PediatricControlPanelCommand(Action execute, Func<bool> canExecute, Func<bool> isAvailable) : base(execute, canExecute, isAvailable)
        {
        }
    }
}
