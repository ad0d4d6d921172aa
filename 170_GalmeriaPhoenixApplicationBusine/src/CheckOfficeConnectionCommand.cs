using System;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.BusinessLogic.Office;

namespace Galmeria.Phoenix.Application.BusinessTierFacade
{
    /// <summary>
    /// Asks the office of the current context for its capabilities; when the office no longer answers,
    /// publishes OfficeDisconnectedEvent for that connection, as the office callback does on a disconnect.
    /// </summary>
    internal class CheckOfficeConnectionCommand : BusinessCommandBase
    {
        public override string Id { get { return "CheckOfficeConnectionCommand"; } }

        public override void Execute(object parameter)
        {
            OfficeConnectionKey connection = CurrentContext?.OfficeConnection;
            if (connection == null)
            {
                return;
            }

            try
            {
                Get<IOfficeSystemManager>().GetOfficeCapabilities(connection);
            }
            catch (Exception)
            {
                Get<IEventAggregator>().Publish(new OfficeDisconnectedEvent { Connection = connection });
            }
        }
    }
}
