// Stand-in for WPF's System.Windows.MessageBox (PresentationFramework): only the members the project calls.
namespace System.Windows
{
    public enum MessageBoxButton
    {
        OK = 0,
        OKCancel = 1,
        YesNoCancel = 3,
        YesNo = 4,
    }

    public enum MessageBoxImage
    {
        None = 0,
        Error = 16,
        Question = 32,
        Warning = 48,
        Information = 64,
    }

    public enum MessageBoxResult
    {
        None = 0,
        OK = 1,
        Cancel = 2,
        Yes = 6,
        No = 7,
    }

    /// <summary>
    /// A message box no user can answer here (no desktop): it is closed at once, with the result WPF's box gives when closed
    /// without a button: Cancel where it has one, OK where OK is its only button, otherwise no result.
    /// </summary>
    public static class MessageBox
    {
        public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon) =>
            button switch
            {
                MessageBoxButton.OKCancel or MessageBoxButton.YesNoCancel => MessageBoxResult.Cancel,
                MessageBoxButton.OK => MessageBoxResult.OK,
                _ => MessageBoxResult.None,
            };
    }
}
