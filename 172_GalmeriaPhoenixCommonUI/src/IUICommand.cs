/*
 * Command for UI binding: it combines IPhoenixCommand, ICommand and UI data with availability,
 * preferred, alignment, checked and enabled state.
 */
using System.Windows.Input;
using Galmeria.Phoenix.Application.ApplicationCore;

namespace Galmeria.Phoenix.CommonUI
{
    public interface IUICommand : IPhoenixCommand, ICommand, IUIDataItem
    {
        bool Available { get; }

        bool IsPreferred { get; set; }

        ButtonAlignment Alignment { get; }

        bool IsChecked { get; set; }

        bool IsEnabled { get; }
    }
}
