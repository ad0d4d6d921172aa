namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine
{
	/// <summary>
	/// The different type of trimmer states.
	/// <see cref="Matrix"/> for use with MatrixProdReg trimmer.
	/// <see cref="String"/> for use with StringProdReg trimmer.
	/// <see cref="Range"/> for use with RangeProdReg trimmer.
	/// </summary>
	public enum TrimmerType
    {
        /// <summary>
        /// Matrix type for use with MatrixProdReg trimmer.
        /// </summary>
        Matrix,
        /// <summary>
        /// String type for use with StringProdReg trimmer.
        /// </summary>
        String,
        /// <summary>
        /// Range type for use with RangeProdReg trimmer.
        /// </summary>
        Range
    }
}
