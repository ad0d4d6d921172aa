namespace Syrora.MpHal.MediumService.Common
{
    /// <summary>
    /// GattErrorOnPortEventArgs is passed as arguments when IMediumController.GattError is triggered
    /// </summary>
    /// <seealso cref="System.EventArgs" />
    public class GattErrorOnPortEventArgs : EventArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="GattErrorOnPortEventArgs"/> class.
        /// </summary>
        /// <param name="port">The port reported.</param>
        /// <param name="gattStatusCode">The gatt status code reported.</param>
        /// <param name="gattErrorDescription">A description of the reported gatt error.</param>
        /// <param name="errorId">The error id.</param>
        /// <param name="context">The context of the error, if any.</param>
        public GattErrorOnPortEventArgs(string port, int gattStatusCode, string gattErrorDescription, ErrorId errorId, string? context)
        {
            Port = port;
            GattStatusCode = gattStatusCode;
            GattErrorDescription = gattErrorDescription;
            ErrorId = errorId;
            Context = context;
        }

        /// <summary>
        /// Gets the port.
        /// </summary>
        /// <value>The port.</value>
        public string Port { get; }

        /// <summary>
        /// Gets the gatt status code.
        /// </summary>
        /// <value>The gatt status code.</value>
        public int GattStatusCode { get; }

        /// <summary>
        /// Gets or sets the gatt error description.
        /// </summary>
        /// <value>The gatt error description.</value>
        public string? GattErrorDescription { get; set; }

        /// <summary>
        /// Gets or sets the error id.
        /// </summary>
        /// <value>The error id.</value>
        public ErrorId ErrorId { get; set; }

        /// <summary>
        /// Gets or sets the context.
        /// </summary>
        /// <value>The context.</value>
        public string? Context { get; set; }
    }
}
