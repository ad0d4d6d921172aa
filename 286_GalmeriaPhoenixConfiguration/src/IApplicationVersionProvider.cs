/*
 * Exposes an application version as a read-only System.Version property.
 */
namespace Galmeria.Phoenix.Configuration
{
	public interface IApplicationVersionProvider
	{
		System.Version ApplicationVersion { get; }
	}
}
