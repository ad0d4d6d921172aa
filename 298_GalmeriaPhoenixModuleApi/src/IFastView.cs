namespace Galmeria.Phoenix.ModuleApi
{
    /// <summary>
    /// Format declares how Data should be read; Unknown leaves that undetermined.
    /// </summary>
    public interface IFastView
    {
        /// <summary>
        /// Gets the format of the fast view.
        /// </summary>
        NoahFastViewDataFormat Format { get; }

        /// <summary>
        /// Gets the data of the fast view.
        /// </summary>
        byte[] Data { get; }
    }
}
