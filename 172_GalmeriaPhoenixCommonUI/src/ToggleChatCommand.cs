/*
 * A UICommand that also carries a HasUnreadMessages flag. The flag is stored through the base
 * class's backing-value helpers and starts as false.
 */
using System;

namespace Galmeria.Phoenix.CommonUI
{
    public class ToggleChatCommand : UICommand
    {
        #region Constructors

        public ToggleChatCommand(Action execute, Func<bool>? canExecute = null)
            : base(execute, canExecute)
        {
            HasUnreadMessages = false;
        }

        #endregion
        #region Properties

        public bool HasUnreadMessages
        {
            get { return GetBackingValue<bool>(nameof(HasUnreadMessages)); }
            set { SetBackingValue(value, nameof(HasUnreadMessages)); }
        }
        #endregion
    }
}
