using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.BusinessLogic.InstrumentSelectionManager;

namespace Galmeria.Phoenix.CommonUI.Support.Selection.Notifications
{
    /// <summary>
    /// The instrument warnings have been checked for the instruments now selected (no part held it; 179's detect/connect
    /// steps publish it, 174's InstrumentHazardsWarningModule takes over the checked state from it).
    /// </summary>
    public class NotifyWarningsHaveBeenCheckedEvent : PhoenixEvent<NotifyWarningsHaveBeenCheckedEvent>
    {
        /// <summary>
        /// The instruments the warnings were checked for.
        /// </summary>
        public Sideable<InstrumentKey> CurrentInstruments { get; set; }

        /// <summary>
        /// The fitting session was switched to a hybrid session while the warnings were checked.
        /// </summary>
        public bool SwitchedToHybridSession { get; set; }

        /// <summary>
        /// The client's age in months the warnings were checked for, if known.
        /// </summary>
        public int? AgeInMonths { get; set; }
    }
}
