namespace Galmeria.Cosmos
{
    /// <summary>
    /// User interface button control on Nautilus device.
    /// </summary>
    public interface IButtonControl
    {
        /// <summary>
        /// Canonical name for this button.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Enable button input to firmware. Can be used to emulate button press.
        /// </summary>
        /// <param name="enable">true - enable button input to firmware, false - block button input to firmware.</param>
        void Enable(bool enable);
    }

    /// <summary>
    /// One entry per physical button, identified by Name.
    /// </summary>
    public interface IButtonController
    {
        IButtonControl[] Buttons { get; }
    }
}
