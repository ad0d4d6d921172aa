namespace Syrora.MpHal.MetaxRuntimeModel.Converter
{
	/// <summary>
	/// Value function type being either convert to primary (raw) value or convert primary (raw) value to user
	/// (physical) value.
	/// </summary>
	internal enum ValueFunctionType
	{
		/// <summary>
		/// Convert user (physical) value to primary (raw) value.
		/// </summary>
		ConvToPrim,

		/// <summary>
		/// Convert primary (raw) value to user (physical) value.
		/// </summary>
		PrimToConv
	}

    /// <summary>
    /// Convertion from user (physical) value to primary (raw) value.
    /// </summary>
    /// <param name="inputValue">The input value (user physical value).</param>
    /// <returns>The converted value.</returns>
	internal delegate double ConvToPrimDelegate(double inputValue);

    /// <summary>
    /// Convertion from primary (raw) value to user (physical) value.
    /// </summary>
    /// <param name="inputValue">The input value (primary raw value).</param>
    /// <returns>The converted value.</returns>
	internal delegate double PrimToConvDelegate(double inputValue);
}
