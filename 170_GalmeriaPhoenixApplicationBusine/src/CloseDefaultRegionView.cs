/*
 * Command that closes whatever view occupies the default region. It is executable only while that
 * region reports a non-empty view id. The default region name is read afresh from the resolver on
 * every call, so a change of default region is picked up without rebuilding the command.
 */
using System;
using Galmeria.Phoenix.Application.ApplicationCore;

namespace Galmeria.Phoenix.Application.BusinessTierFacade
{
    public sealed class CloseDefaultRegionView : IPhoenixCommand
    {
        /// <summary>
        /// Starts with an empty handler so raising it needs no null check; this class never raises
        /// it.
        /// </summary>
        public event EventHandler CanExecuteChanged = (sender, args) => { };

        private readonly IViewController viewController;

        public CloseDefaultRegionView(IViewController viewController)
        {
            this.viewController = viewController;
        }

        public bool CanExecute(object parameter)
        {
            string defaultRegion = viewController.RegionResolver.DefaultRegion;
            return !string.IsNullOrEmpty(viewController.GetViewInRegion(defaultRegion));
        }

        public void Execute(object parameter)
        {
            string defaultRegion = viewController.RegionResolver.DefaultRegion;
            viewController.CloseViewInRegion(defaultRegion);
        }

        public bool IsAvailable()
        {
            return true;
        }

        public string Id { get { return "CloseDefaultRegionView"; } }
    }
}
