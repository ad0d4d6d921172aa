using System.Windows.Input;

namespace Galmeria.Phoenix.CommonUI.Support;

/// <summary>Interface to support switching between different fitting band grid layout modes.</summary>
public interface IGridResolution<T>
{
    /// <summary>
    /// Each command switches the grid to 18, 20 or 24 fitting bands.
    /// </summary>
    bool CanCollapse { get; set; }

    ICommand Resize18FittingbandsCommand { get; }

    ICommand Resize20FittingbandsCommand { get; }

    ICommand Resize24FittingbandsCommand { get; }
}
