/*
 * Reads GATT data from controllers held in a shared dictionary keyed by connection id. Each read
 * is guarded by a per-port lock from a shared ControllerSemaphoreContainer. Both operations lock
 * the port, call the connection's controller, and release the lock in finally, but only when it
 * was taken. Neither one throws: any exception becomes a response with Failure status and the
 * exception's full text as its description.
 */
using System.Collections.Concurrent;

namespace Syrora.MpHal.MediumService.Common
{
    public class GattServiceUtility : IGattServiceUtility
    {
        private readonly ConcurrentDictionary<string, IMediumController> mediumControllers;
        private readonly ControllerSemaphoreContainer controllerSemaphoreContainer;

        /// <summary>
        /// Both objects are kept as references, so controllers and locks that other code adds to
        /// them are seen here too.
        /// </summary>
        public GattServiceUtility(ConcurrentDictionary<string, IMediumController> mediumControllers, ControllerSemaphoreContainer controllerSemaphoreContainer)
        {
            this.mediumControllers = mediumControllers;
            this.controllerSemaphoreContainer = controllerSemaphoreContainer;
        }

        /// <summary>
        /// Reads all gatt characteristics from a port, on connected device
        /// </summary>
        /// <param name="connectionId">id existing in mediumservice</param>
        /// /// <param name="port">port existing in  mediumservice on controller</param>
        /// <returns>GattMediumResponse containing gatt characteristics</returns>
        public async Task<GattMediumResponse> ReadGattCharacteristicsAsync(string connectionId, string port)
        {
            IReadOnlyDictionary<string, string>? gattCharacteristics = null;
            var status = MediumResponseStatus.Success;
            var statusDescription = string.Empty;

            bool portLocked = false;
            try
            {
                portLocked = await controllerSemaphoreContainer.WaitPortAsync(connectionId, port).ConfigureAwait(false);
                // A refused lock is turned into an exception so that it follows the same Failure
                // path as a controller error.
                if (!portLocked) throw new InvalidOperationException($"Port {port} could not be locked for connection {connectionId}.");
                // Indexing throws KeyNotFoundException for an unknown connection id, and that also
                // ends in a Failure response.
                gattCharacteristics = await mediumControllers[connectionId].ReadGattCharacteristicsAsync(port).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                // On failure the response carries null characteristics, because the assignment
                // above never completed.
                status = MediumResponseStatus.Failure;
                statusDescription = ex.ToString();
            }
            finally
            {
                if (portLocked)
                {
                    controllerSemaphoreContainer.Release(connectionId, port);
                }
            }

            return new GattMediumResponse(status, statusDescription, gattCharacteristics);

        }

        /// <summary>
        /// Gets the gatt service uids from a port, on connected device
        /// </summary>
        /// <param name="connectionId">id existing in mediumservice</param>
        /// /// <param name="port">port existing in  mediumservice on controller</param>
        /// <returns>GattServicesMediumResponse containing gatt service uids</returns>
        public async Task<GattServicesMediumResponse> GetGattServiceUidsAsync(string connectionId, string port)
        {
            bool portLocked = false;
            try
            {
                portLocked = await controllerSemaphoreContainer.WaitPortAsync(connectionId, port).ConfigureAwait(false);
                if (!portLocked) throw new InvalidOperationException($"Port {port} could not be locked for connection {connectionId}.");
                return await mediumControllers[connectionId].GetGattServiceUidsAsync(port).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                // Returning from inside try or catch still runs finally, so the port is released
                // before the caller receives the response.
                return new GattServicesMediumResponse { Status = MediumResponseStatus.Failure, StatusDescription = ex.ToString() };
            }
            finally
            {
                if (portLocked)
                {
                    controllerSemaphoreContainer.Release(connectionId, port);
                }
            }
        }
    }
}
