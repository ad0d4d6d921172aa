using Syrora.OneApp.Lib.User.Contracts.DataLocation;
using Syrora.OneApp.Module.Authentication.Core.Flows.DataLocation.Models;
using Syrora.OneApp.Module.Authentication.Core.Models;
using System;
using System.Reactive;
using System.Threading.Tasks;

namespace Syrora.OneApp.Module.Authentication.Core.Flows.DataLocation.Navigation
{
    /// <summary>
    /// Interface for Data Location flow.
    /// </summary>
    public interface IDataLocationFlow
    {
        /// <summary>
        /// Method for starting the Data Location flow.
        /// </summary>
        IObservable<FlowProgress<ChangeDataLocationResult>> Start(CountryEntity predictedCountry = null);

        /// <summary>
        /// Method for finishing the Data Location flow.
        /// </summary>
        Task FinishAsync();

        /// <summary>
        /// Method for going to next step in the Data Location flow.
        /// </summary>
        /// <param name="navigationParameter">Base class for all data location flow navigation parameter.</param>
        Task GoNextAsync(DataLocationNavigationParameter navigationParameter);
    }
}
