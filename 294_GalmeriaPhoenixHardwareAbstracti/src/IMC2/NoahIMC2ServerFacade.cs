/*
 * Holds the IMC server reference once SetIMC2Server supplies it and forwards numbered commands to
 * its CommandEx, casting the integer result to IMC2RetParam. While the reference is null, before
 * it is set or after Stop clears it, each command returns CommunicationFatal without calling the
 * server. Socket errors and proxy communication failures wrapped in an AggregateException become
 * CommunicationFatal; any other exception is logged and becomes IMCFatal.
 */
using System;
using System.Net.Sockets;
using System.Threading.Tasks;
using Himsa.IMC2.DataDefinitions;
using Himsa.Noah.IMC;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.Office.NamedPipeImcProxy;
using Galmeria.Phoenix.Office.NoahProxy.Exceptions;

namespace Galmeria.Phoenix.HardwareAbstraction.RemSystemManager.IMC2
{
    internal class NoahIMC2ServerFacade
    {
        private readonly ILogging? logging;
        /// <summary>
        /// SendCommand and Stop both read this; Stop sets it back to null.
        /// </summary>
        private IIMCServerEx? imcServer;
        /// <summary>
        /// Preloaded into result before CommandEx; if the server leaves result unchanged, this
        /// value is what gets cast and returned.
        /// </summary>
        private const int InitialResult = 39;


        public NoahIMC2ServerFacade(ILogging? logging)
        {
            this.logging = logging;
        }


        public void SetIMC2Server(IIMCServerEx? imcServerEx)
        {
            imcServer = imcServerEx;
        }


        public void Stop()
        {
            if (imcServer == null)
            {
                return;
            }

            try
            {
                var timeout = TimeSpan.FromSeconds(NamedPipeCommunication.GetStopImcServerTimeoutFromConfiguration());
                // Running Stop on a worker task makes the wait bounded by the configured timeout;
                // on timeout the task is left running and the proxy process is killed.
                if (!Task.Run(() => imcServer.Stop())
                    .Wait(timeout))
                {
                    logging?.Error($"IMC server failed to stop in {timeout.TotalMilliseconds}ms.");
                    ProxyAppController.Kill();
                }

                // Reached after a timeout too, so later commands return CommunicationFatal; if an
                // exception is thrown first, for example a failed stop surfacing from Wait, the
                // reference stays set.
                imcServer = null;
            }
            catch (Exception ex)
            {
                logging?.Warn("Exception thrown while stopping IMC server", ex);
            }
        }


        public IMC2RetParam SendCommand(int commandNumber, int parameter = 0)
        {
            // A fresh object is passed as data, since these commands carry only the integer
            // parameter.
            var cannotBeCastedToReferenceData = new object();
            return SendCommand(commandNumber, ref cannotBeCastedToReferenceData, parameter);
        }


        public IMC2RetParam SendCommand(int commandNumber, ref object data, int parameter = 0)
        {
            if (imcServer == null)
            {
                return IMC2RetParam.CommunicationFatal;
            }

            ImcTrafficProbe.LogCommandRequest(logging, commandNumber, data, parameter);

            try
            {
                int result = InitialResult;
                // Both data and result are passed by ref, so whatever the server writes into data
                // flows back to the caller's variable.
                imcServer.CommandEx(commandNumber, parameter, ref data, ref result);
                var imc2Result = (IMC2RetParam)result;

                ImcTrafficProbe.LogCommandResponse(logging, commandNumber, data, parameter, imc2Result);

                return imc2Result;
            }
            catch (SocketException ex)
            {
                logging?.Error($"Communication error during {(IMCCommandEnum)commandNumber} command", ex);
                return IMC2RetParam.CommunicationFatal;
            }
            catch (AggregateException exception)
            {
                // Only a proxy communication failure inside the AggregateException counts as
                // CommunicationFatal; any other inner exception maps to IMCFatal.
                if (exception.InnerException is CommunicationWithNoahProxyFailedException innerException)
                {
                    logging?.Error($"Communication error during {(IMCCommandEnum)commandNumber} command", innerException);
                    return IMC2RetParam.CommunicationFatal;
                }

                logging?.Error($"Error during {(IMCCommandEnum)commandNumber} command", exception.InnerException);
                return IMC2RetParam.IMCFatal;
            }
            catch (Exception ex)
            {
                logging?.Error($"Error during {(IMCCommandEnum)commandNumber} command", ex);
                return IMC2RetParam.IMCFatal;
            }
        }
    }
}
