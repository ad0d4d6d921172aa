// Stand-in for WPF's System.Windows.Controls.SelectionMode (PresentationFramework): the enum the plain builds' preference layouts read.
namespace System.Windows.Controls
{
    /// <summary>How many items of a list may be selected.</summary>
    public enum SelectionMode
    {
        Single,
        Multiple,
        Extended,
    }
}
