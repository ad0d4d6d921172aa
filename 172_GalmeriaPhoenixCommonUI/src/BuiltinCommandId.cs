namespace Galmeria.Phoenix.CommonUI
{
    /// <summary>
    /// Ids of the commands every confirmation dialog has; a dialog closed without a choice runs the command named
    /// by the default (Cancel).
    /// </summary>
    public enum BuiltinCommandId
    {
        Cancel
    }
}
