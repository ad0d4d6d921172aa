namespace Galmeria.Phoenix.ApplicationService.LoggingService
{
	/// <summary>
	/// Logger for the category <typeparamref name="T"/>: the platform logging interface together with
	/// the standard generic logger, as the composition hands it to each class.
	/// </summary>
	public interface ILogging<out T> : ILogging, Microsoft.Extensions.Logging.ILogger<T>
	{
	}
}
