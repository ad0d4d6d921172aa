using System;

namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine
{
	/// <summary>
	/// Wraps the clock so that time-dependent trimmer logic can be given a fixed time.
	/// </summary>
	internal interface IDateTimeProvider
	{
		/// <summary>
		/// Gets a value that represents the current Date/Time Coordinated Universal Time (UTC).
		/// </summary>
		DateTime UtcNow { get; }

		/// <summary>
		/// Gets a value that represents the current local date/time.
		/// </summary>
		DateTime Now { get; }
    }
}
