namespace Galmeria.Phoenix.CommonUI
{
    /// <summary>
    /// The dialog with the fitting session ID in the event will be closed
    /// </summary>
    public class CloseDialogEvent : PhoenixEvent<CloseDialogEvent>
    {
        /// <summary>
        /// Identifies the dialog to close.
        /// </summary>
        public string FittingSessionId { get; set; }
    }
}
