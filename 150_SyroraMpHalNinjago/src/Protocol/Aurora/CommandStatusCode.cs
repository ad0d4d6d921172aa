namespace Syrora.MpHal.Ninjago.Protocol.Aurora
{
    /// <summary>
    /// Class for defining information about a Aurora/Hi CommandStatusCodes
    /// </summary>
    public class CommandStatusCode
    {
        /// <summary>
        ///     Gets or sets the name of the Aurora Status
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        ///     Gets or sets the value of the Aurora Status
        /// </summary>
        public int Value { get; set; }

        /// <summary>
        ///     Gets or sets the rertry flag for the Aurora Status
        /// </summary>
        public bool Retry { get; set; }
    }
}
