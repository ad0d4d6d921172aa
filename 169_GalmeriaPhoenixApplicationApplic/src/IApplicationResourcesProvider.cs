using System.Windows;

namespace Galmeria.Phoenix.Application.ApplicationCore
{
    /// <summary>
    /// Interface for getting all application string resources.
    /// </summary>
    public interface IApplicationResourcesProvider
    {
		/// <summary>
		/// Gets the all strings.
		/// </summary>
		/// Returns:
		///     This method returns a ResourceDictionary object
		/// <returns></returns>
		ResourceDictionary GetAllStrings();
    }
}
