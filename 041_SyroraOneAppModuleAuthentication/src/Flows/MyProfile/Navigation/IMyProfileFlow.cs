using Syrora.OneApp.Lib.User.Contracts.DataLocation;
using System.Threading.Tasks;

namespace Syrora.OneApp.Module.Authentication.Core.Flows.MyProfile.Navigation
{
    /// <summary>
    /// Interface for My Profile flow.
    /// </summary>
    public interface IMyProfileFlow
    {
        /// <summary>
        /// Method for starting the My Profile flow.
        /// </summary>
        Task StartFlow();

        /// <summary>
        /// Method for navigating to the create account screen.
        /// </summary>
        Task GoToCreateAccountFlow();

        /// <summary>
        /// Method for navigating to the delete account screen.
        /// </summary>
        Task GoToDeleteAccountFlow();

        /// <summary>
        /// Method for navigating to the change data location screen.
        /// </summary>
        /// <param name="preselectedCountry">Preselected country</param>
        Task GoToDataLocationFlow(CountryEntity preselectedCountry = null);

        /// <summary>
        /// Method for navigating to the my profile signed in screen.
        /// </summary>
        Task GoToSignedIn();

        /// <summary>
        /// Method for navigating to the my profile signed out screen.
        /// </summary>
        Task GoToSignedOut();

        /// <summary>
        /// Method for finishing the my profile flow.
        /// </summary>
        Task FinishFlow();
    }
}
