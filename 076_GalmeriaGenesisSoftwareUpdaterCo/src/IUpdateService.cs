namespace Galmeria.Genesis.SoftwareUpdater.Common
{
	/// <summary>The update service.</summary>
	public interface IUpdateService
	{
		/// <summary>Checks for updates.</summary>
		/// <param name="request">The request.</param>
		/// <returns>The xml response as a string.</returns>
		string CheckForUpdate(UpdateRequest request);
	}
}
