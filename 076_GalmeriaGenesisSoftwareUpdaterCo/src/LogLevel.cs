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
		Level0FatalError = 0,
		/// <summary>Fatal error that ends the application.</summary>
		Critical = 4,
		/// <summary>Error of the application itself.</summary>
		ApplicationError = 5,
		/// <summary>Error in a production step (update check, download, installation).</summary>
		Production = 6,
		/// <summary>Error while validating state, files or settings.</summary>
		VALIDATION = 7,
		/// <summary>Message from the application (e.g. statistics collection).</summary>
		Application = 8,
		/// <summary>Ordinary message.</summary>
		Normal = 9
	}
}
