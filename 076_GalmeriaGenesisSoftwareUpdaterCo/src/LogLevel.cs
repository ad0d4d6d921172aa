namespace Galmeria.Genesis.SoftwareUpdater.Common
{
	/// <summary>The log level.</summary>
	public enum LogLevel
	{
		/// <summary>The error level #1 (error).</summary>
		Level1Error = 1,

		/// <summary>The information level #3 (information).</summary>
		Level3Information = 3,

		/// <summary>Level #0 (fatal error)</summary>
		Level0FatalError = 0
	}
}
