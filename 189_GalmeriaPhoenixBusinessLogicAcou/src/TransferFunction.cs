namespace Galmeria.Phoenix.BusinessLogic.AcousticalTransformation
{
    /// <summary>
    /// Transferfunction with a inner name
    /// </summary>
    internal class TransferFunction : AcousticalTransferFunction
    {
        /// <summary>
        /// Default settings come from the base class; only InnerName is added here.
        /// </summary>
        public TransferFunction()
            : base()
        {
        }

        public string InnerName { get; set; }

    }
}
