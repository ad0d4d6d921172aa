using System;

namespace Galmeria.Phoenix.GenieViews.Utils
{
	/// <summary>
	/// Contains extension methods from the <see cref="IInstrumentData"/> interface.
	/// </summary>
	public static class InstrumentDataExtensions
	{
		/// <summary>
		/// Determines whether the instrument's side can be changed.
		/// </summary>
		public static bool CanSwapInstrumentSide(this IInstrumentData instrumentData)
		{
			// Unlike the side helper, null input throws rather than yielding a default.
			if (instrumentData == null)
				throw new ArgumentNullException(nameof(instrumentData), "Instrument data cannot be null.");

			// Swappable only when no physical side is known; a fixed physical side cannot be
			// reassigned.
			return instrumentData.PhysicalSide == null;
		}
	}
}
