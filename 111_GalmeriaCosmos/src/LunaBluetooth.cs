/*
 * Drives a Luna device's Bluetooth chip through its control state machine (FSM), exported through
 * MEF as an IBluetooth implementation. Each pairing operation first calls
 * BringBtControl2IdleState. That method opens the FSM and, if it is not idle, either requests a
 * boot or runs the service image, then polls until the FSM is idle. Clearing or deleting pairings
 * sends one command, sleeps a second and then requires idle again. Reading the paired list is
 * asynchronous: the request handle is stored, the response handler matches it, copies the text and
 * signals an AutoResetEvent that the caller waits on.
 */
using System;
using System.ComponentModel.Composition;
using System.IO;
using System.Threading;

namespace Galmeria.Cosmos
{
    /// <summary>
    /// The contract name "Luna" lets importers select this IBluetooth implementation by name.
    /// </summary>
    [Export ("Luna", typeof(IBluetooth))]
    public class LunaBluetooth : IBluetooth
    {
        private  LunaProtocol m_DeviceProtocol;
        private  LunaDevice m_Device;
        private const byte CSR_ID = 0; 

        private const ushort READ_WRITE_DATA_SIZE = 48; 
        private const ushort LONG_READ_WRITE_DATA_SIZE = 512;

        /// <summary>
        /// Set by the response handler and consumed by WaitOne in GetPairedDevices; as an
        /// auto-reset event, one Set releases one wait and then resets itself.
        /// </summary>
        private AutoResetEvent PairedDevicesListRspEvt = new AutoResetEvent(false); 
        /// <summary>
        /// Token from the list request; the handler accepts only a response whose handle is this
        /// same object reference, since == on object compares references.
        /// </summary>
        private object PairedDevicesListHandle;
        private string PairedDevicesList;
        

        /// <summary>
        /// MEF calls this constructor and supplies both parts from the container.
        /// </summary>
        [ImportingConstructor]
        public LunaBluetooth([Import] LunaProtocol DeviceProtocol, [Import] LunaDevice Device) {

            m_DeviceProtocol = DeviceProtocol;
            m_Device = Device;
        }

        /// <summary>
        /// Deletes the BlueCore ROM pairings
        /// </summary>
        public bool ClearPairings() {

            BringBtControl2IdleState();

            byte Status = 0; 
            // A false return means the transport failed, while Status reports whether a delivered
            // command was accepted.
            if (!m_DeviceProtocol.BtControlFSMClearPairings(out Status))
                throw new IOException("USB communication problem.");

            if (Status != (byte)CMD.HST_SUCCESS)
                throw new IOException("Failed to clear BlueCore pairings");

            // Gives the chip time to act before polling; RequireIdleState then waits up to about 8
            // more seconds and throws if the FSM is still not idle.
            Thread.Sleep(1000);

            RequireIdleState();

            return true;
        }

        public bool Disconnect() {
            return false;
        }

        public bool Connect() {
            return false;
        }

        /// <summary>
        /// Gets a list of non-volatilely paired devices 
        /// </summary>
        public bool GetPairedDevices(out string devices) {

            BringBtControl2IdleState();

            try {

               // The handler is subscribed before the request is sent, so an early response is
               // still caught; the finally block removes it on every path, so repeated calls do
               // not stack handlers.
               m_DeviceProtocol.ServiceGetPairedDeviceListRsp += ServiceGetPairedDeviceListRspHandler;
               if (!m_DeviceProtocol.ServiceGetPairedDeviceList(out PairedDevicesListHandle)) {
                    throw new IOException("USB communication problem.");
                }

               // Waits at most 10 seconds (10000 ms) for the handler to signal.
               if (!PairedDevicesListRspEvt.WaitOne(10000)) {
                    throw new IOException("No response received");
                }
               // The result is "PDL " followed by the text the handler copied.
               devices = "PDL " + PairedDevicesList; ; 
            }

            finally {
                m_DeviceProtocol.ServiceGetPairedDeviceListRsp -= this.ServiceGetPairedDeviceListRspHandler;
            }

            return true;
        }

        /// <summary>
        /// Deletes a non-volatile pairing with a device
        /// </summary>
        public bool DeletePairedDevice(string device) {

            BringBtControl2IdleState();

            // Only transport failure is checked here; completion is judged by the idle wait after
            // the pause.
            if (!m_DeviceProtocol.BtControlFSMClearPairing(device.ToCharArray())) {
                throw new IOException("USB communication problem.");
            }

            Thread.Sleep(1000);

            RequireIdleState();

            return true;
        }

        public event OnPairingEndEvent OnPairingEnd;

        /// <summary>
        /// Runs on whichever thread raises the protocol event; GetPairedDevices reads the fields
        /// written here only after WaitOne returns.
        /// </summary>
        void ServiceGetPairedDeviceListRspHandler(char[] Devices, object handle) {
            Console.WriteLine("Got callback");

            if (PairedDevicesListHandle == handle) {
                PairedDevicesList = new String(Devices);
                PairedDevicesListRspEvt.Set();
            }
        }

        /// <summary>
        /// Relays the pairing-end arguments to OnPairingEnd subscribers with this instance as
        /// sender, and does nothing when there are none.
        /// </summary>
        void LunaBluetooth_OnPairingEnd(object sender, byte Status, uint Serial, byte[] BdAddr)
        {
            if (OnPairingEnd != null)
                OnPairingEnd(this, Status, Serial, BdAddr);
        }


        /// <summary>
        /// Sequence Boot the BlueCore into the BtControlFSM and wait for the
        /// BtControlFSM to be idle. 
        /// </summary>
        private void BringBtControl2IdleState() {
            // There are three paths: return at once if the FSM opens and is already idle; request
            // a boot and wait if it opens but is not idle; otherwise boot the service image.
            byte Result = (byte)0;
            if (!m_DeviceProtocol.BtControlFSMOpen(out Result)) {
                throw new IOException("USB communication problem: BootControlFSMOpen failed");
            }

            if (((byte)CMD.HST_SUCCESS == Result)) {
                // The BootControlFSM is open
                // We may still need to put it into it's 'IDLE' state. 
                byte IdleResult = 0;
                if (!m_DeviceProtocol.BtControlFSMIsIdle(out IdleResult)) {
                    throw new IOException(
                                          "USB communication problem: BtControlFSMIsIdle failed");
                }
                if (IdleResult == (byte)CMD.HST_SUCCESS) {
                    // The control FSM is already opened and in an idle state - nothing more is required. 
                    return;
                }

                byte BootRequestResult = 0;
                if (!m_DeviceProtocol.BtControlFSMRequestBoot(out BootRequestResult)) {
                    throw new IOException(
                                          "USB communication problem: BtControlFSMRequestBoot");
                }

                // If the boot request is refused or the wait times out, control falls through to
                // the full boot path below rather than failing.
                if (((byte)CMD.HST_SUCCESS == BootRequestResult)) {
                    // The BlueCore is accepting the bootControlFSM Request - wait until it's idle.
                    if (WaitForIdleState()) {
                        return;
                    }
                }
            }

            //Use BlueCore Boot to put the BlueCore into the BtControlFSM.
            if (!m_DeviceProtocol.BootRunImage((byte)BC_ID.SERVICE_ID,
                                               out Result)) {
                throw new IOException(
                                      "USB communication problem: BootRunImage failed");
            }

            // Unlike the FSM calls, which compare against HST_SUCCESS, this result counts as
            // failure only when it is zero.
            if (Result == 0)
            {
                throw new IOException(
                                      "Failed to boot Luna to service mode");
            }

            // Each pass sleeps 200 ms, reopens the FSM and requests a boot, breaking when the
            // request result is 1; the device is reopened between tries.
            int Attempts = 20;
            byte BootOpenResult = 0;
            byte BootRequestResult2 = 0;
            while (Attempts > 0)
            {
                Attempts--;
                Thread.Sleep((200));
                if (m_DeviceProtocol.BtControlFSMOpen(out BootOpenResult) &&
                    ((byte)CMD.HST_SUCCESS == BootOpenResult) &&
                    m_DeviceProtocol.BtControlFSMRequestBoot(
                        out (BootRequestResult2)))
                {
                    if (((byte)1 == BootRequestResult2))
                    {
                        break;
                    }
                }
                else if (Attempts == 1)
                {
                    throw new IOException(
                                          "USB communcation problem.");
                }
                m_Device.Open();
                Attempts--;
            }
            if (Attempts == 0)
            {
                throw new IOException(
                                      "Failed to get Bluecore to boot in time");
            }

            // Done - but the FSM IS NOT READY YET - we must ensure it's in the idle
            // state before sending any commands.
            RequireIdleState();
            return;
        }

        // Check if the BtControl FSM finished processing the last command. 
        private bool WaitForIdleState() {
            byte Result = 0;
            // 40 attempts at 200 ms each give about 8 seconds of polling. A transport failure
            // throws only on the last attempt, and earlier ones are retried. A false return means
            // the FSM answered but never reported idle.
            int Attempts = 40;
            while (Attempts > 0) { // Wait a maximum of 8 seconds for the bootControlFSM to idle.
                Attempts--;
                Thread.Sleep((200));
                if (m_DeviceProtocol.BtControlFSMIsIdle(out Result)) {
                    if (((byte)CMD.HST_SUCCESS == Result)) {
                        return true;
                    }
                } else if (Attempts == 0) {
                    throw new IOException(
                                          "USB communcation problem.");
                }
            }
            return false;
        }

        /// <summary>
        /// A strict wrapper for use after commands and boots that turns a timeout into an
        /// IOException.
        /// </summary>
        private void RequireIdleState() {
            if (!WaitForIdleState())
                throw new IOException("Bluecore not ready in time");

        }

    }
}
