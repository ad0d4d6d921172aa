namespace Syrora.MpHal.MetaxRuntimeModel
{
    /// <summary>
    /// Element that contains information about read and write operations.
    /// </summary>
    public class Access
    {
        /// <summary>
        /// Gets or sets a value indicating whether the parameter is
        /// immutable.
        /// </summary>
        public bool Immutable { get; set; }

        /// <summary>
        /// Gets or sets the access to physical memory address.
        /// </summary>
        public string Physical { get; set; }

        /// <summary>
        /// Gets or sets the access to physical action address.
        /// </summary>
        public string Action { get; set; }

        /// <summary>
        /// Gets or sets the access to runtime memory address.
        /// </summary>
        public string Runtime { get; set; }

        /// <summary>
        /// Gets or sets the access to atomic memory address.
        /// </summary>
        public string Atomic { get; set; }

        /// <summary>
        /// Gets or sets the access code.
        /// </summary>
        public int Code { get; set; }
    }
}
