/*
 * A flags enum in which AvailableAndCanExecute (3) equals Available | CanExecute.
 */
using System;

namespace Galmeria.Phoenix.CommonUI.Support
{
    [Flags]
    public enum ConditionLayoutTypes
    {
        Available = 1,
        CanExecute = 2,
        AvailableAndCanExecute = 3
    }
}
