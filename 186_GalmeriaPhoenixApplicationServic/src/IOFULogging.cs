namespace Galmeria.Phoenix.ApplicationService.LoggingService
{
	/// <summary>
	/// Interface to log information into log-file specific to OFU
	/// </summary>
	public interface IOFULogging
	{
		/// <summary>
		/// Writes a message to the OFU-specific log file.
		/// </summary>
		void Log(string logMessage);
	}
}
