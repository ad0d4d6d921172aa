/*
 * Entry object for an office connection: Connect with a ConnectionKey, Disconnect and IsConnected,
 * with events for connection changes and for disconnect or patient-switch requests, answered
 * through the Reply methods. It also exposes the data provider, module manager and IMC accessor.
 */
using System;
using Galmeria.Phoenix.BusinessLogic.Office;

namespace Galmeria.Office.DataProvider
{
    public interface IOfficeSystem
    {
        IOasDataProvider DataProvider { get; }
        IOasModuleManager ModuleManager { get; }
        IOfficeImcAccessor ImcAccessor { get; }

        event EventHandler Connected;
        event EventHandler Disconnected;
        /// <summary>
        /// Unlike IDataAccessor, these request events carry plain EventArgs, not a ConnectionKey.
        /// </summary>
        event EventHandler DisconnectRequest;
        event EventHandler SwitchPatientRequest;
        event EventHandler<bool> SwitchPatientComplete;
      
        void Connect(ConnectionKey connectionKey);
        void Disconnect();
        bool IsConnected();

        void DisconnectRequestReply(bool accept);
        void SwitchPatientRequestReply(bool accept);

        object RetrieveOasBackdoor();
    }
}
