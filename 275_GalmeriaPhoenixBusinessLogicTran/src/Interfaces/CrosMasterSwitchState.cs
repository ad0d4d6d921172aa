namespace Galmeria.Phoenix.BusinessLogic.TransferSettingsEngine.Interfaces
{
    /// <summary>
    /// POCO for holding the CROS master switch state.
    /// </summary>
    public class CrosMasterSwitchState
    {
        /// <summary>
        /// Gets a value indicating whether the CROS master switch is enabled.
        /// </summary>
        public bool Enabled { get; set; }
    }
}
