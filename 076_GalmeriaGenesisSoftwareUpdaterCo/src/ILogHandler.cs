using System;
using System.ComponentModel;

namespace Galmeria.Genesis.SoftwareUpdater.Common
{
	/// <summary>Provides the functionality to handle log messages.</summary>
	public interface ILogHandler
	{
		/// <summary>Adds the information.</summary>
		/// <param name="message">The message.</param>
		void AddInformation([Localizable(false)] string message);

		/// <summary>Adds the error.</summary>
		/// <param name="level">The level.</param>
		/// <param name="message">The message.</param>
		/// <param name="exception">The exception.</param>
		void AddError(LogLevel level, [Localizable(false)] string message, Exception exception);

		/// <summary>Adds the error without an exception.</summary>
		/// <param name="level">The level.</param>
		/// <param name="message">The message.</param>
		void AddError(LogLevel level, [Localizable(false)] string message);
	}
}
