/*
 * Two diagnostics tests for a Luna device, both built on the LunaAudioConfigurations base and
 * driven through IDiagnosticsTest.Run with a BackgroundWorker, its event args and a TextWriter for
 * progress text. Each calls Initialize, brings up the audio manager and its connection, applies
 * numbered element configurations, shuts the audio manager down and ends with CleanUp. The
 * microphone test applies two configurations in turn and reports a failed one without aborting.
 * The jack range test applies one configuration and streams until the yes button or cancellation,
 * disabling the device's auto power off beforehand and restoring it afterwards. Every failure that
 * stops a test calls CleanUp before throwing.
 */
using System;
using System.IO;
using System.Linq;
using System.ComponentModel;

namespace Galmeria.Cosmos
{
    /// <summary>
    /// Per its output text, streams from the device microphones to a paired phone over Classic
    /// Bluetooth. It keeps its own device reference for protocol calls made outside the base
    /// helpers.
    /// </summary>
    class LunaAuroraMicToBTAudioTest : LunaAudioConfigurations, IDiagnosticsTest
    {
        private LunaDevice m_LunaDevice;

        public LunaAuroraMicToBTAudioTest(LunaDevice device)
            : base(device)
        {
            m_LunaDevice = device;
        }

        #region IDiagnosticsTest Members
        public void Run(BackgroundWorker context, DoWorkEventArgs eventArgs, TextWriter output)
        {
            // The worker is stored before Initialize, and the inherited error message buffer is
            // emptied so text from an earlier run does not carry over.
            this.context = context;
            szErrorMessage.Clear();
            Initialize();

            output.WriteLine("Mic To BT Audio Test Mode.");
            output.WriteLine("");
            output.WriteLine("This test mode configure the Luna device to stream audio from MIC1/MIC2 to Phone through Classic Bluetooth.");
            output.WriteLine("");

            // Nothing can stream without the phone link, so a failure here shuts the audio manager
            // down and cleans up before throwing.
            if (!AudioManagerInitializeAndConnectPhone(output))
            {
                AudioManagerShutdown(output);
                output.WriteLine("Failed to initialize and do the phone-pairing.");
                CleanUp();
                throw new Exception("Failed to initialize and do the phone-pairing.");
            }

            // MIC1 AudioStreaming

            output.WriteLine("Configure MIC1");
            output.WriteLine("");
            // The argument selects one configuration in the base helpers. Audio is checked only
            // when applying it succeeded, and a failure is printed without stopping the test.
            if (AudioManagerApplyElements(output, 1))
            {
                AudioManagerCheckAudio(output);
            }
            else
            {
                output.WriteLine("failed to Configure MIC1");
            }

            // MIC2 AudioStreaming

            output.WriteLine("Configure MIC2");
            output.WriteLine("");
            // Runs whatever the outcome of the first configuration.
            if (AudioManagerApplyElements(output, 2))
            {
                AudioManagerCheckAudio(output);
            }
            else
            {
                output.WriteLine("failed to Configure MIC2");
            }

            output.WriteLine("Clear Pairings.");
            byte status;
            // Pairings are cleared before shutdown. The status byte is read as a success flag, so
            // 0 is reported as a failure but does not end the test.
            m_LunaDevice.GetProtocol().BtControlFSMClearPairings(out status);
            if (status == 0)
            {
                output.WriteLine("Failed to clear pairings.");
            }

            // Shutdown comes before CleanUp, the same order as the error path above.
            AudioManagerShutdown(output);


            CleanUp();
        }

        public string Name { get { return "MIC To Phone Audio Test"; } }
        #endregion
    }

    /// <summary>
    /// Per its output text, streams from the jack to OBLE until a yes button press or cancellation.
    /// Auto power off is turned off for the duration so the device keeps streaming when unplugged.
    /// </summary>
    class LunaJackToAuroraOBLERangeTest : LunaAudioConfigurations, IDiagnosticsTest
    {
        private LunaDevice m_LunaDevice;

        public LunaJackToAuroraOBLERangeTest(LunaDevice device)
            : base(device)
        {
            m_LunaDevice = device;
        }

        #region IDiagnosticsTest Members
        public void Run(BackgroundWorker context, DoWorkEventArgs eventArgs, TextWriter output)
        {
            Initialize();

            output.WriteLine("Jack To OBLE Range Test Mode.");
            output.WriteLine("");
            output.WriteLine("This test mode will turn off Auto Power Off and configure the Luna device to");
            output.WriteLine("stream audio from JACK to OBLE.");
            output.WriteLine("");

            output.WriteLine("Reading Auto Power Off status.");
            bool wait;
            bool result;
            byte autoPowerOffStatus;

            // The current setting is saved first so each later exit path can write it back.
            result = m_LunaDevice.GetProtocol().ServiceGetAutoPowerOff(out autoPowerOffStatus);
            if (!result)
            {
                CleanUp();
                throw new Exception("Failed to send ServiceGetAutoPowerOff.");
            }

            // Only a nonzero setting is changed; a setting already 0 is left as it is.
            if (autoPowerOffStatus != 0)
            {
                output.WriteLine("Turning off Auto Power Off.");

                result = m_LunaDevice.GetProtocol().ServiceSetAutoPowerOff(0x0);
                if (!result)
                {
                    CleanUp();
                    throw new Exception("Failed to send ServiceSetAutoPowerOff.");
                }
            }

            output.WriteLine("Initializing the AudioManager. During this phase it will be needed to pair with an HI.");
            output.WriteLine("If the pairing fails or do not happen, the configuration/start of the audio-manager will fail.");
            // The || short-circuits, so the HI connection is tried only if initialization
            // succeeded. Either failure restores the saved power-off setting before cleanup.
            if (!AudioManagerInitialize(output) || !AudioManagerConnectHI(output))
            {
                AudioManagerShutdown(output);
                m_LunaDevice.GetProtocol().ServiceSetAutoPowerOff(autoPowerOffStatus);
                CleanUp();
                throw new Exception("Failed to initialize the aurora and connect to HI.");
            }

            output.WriteLine("Starting the selected audio configuration.");
            output.WriteLine("Configuring the AudioManager and starting the audio-stream.");
            // This failure path shuts down the audio manager and restores auto power off before
            // CleanUp.
            if (!AudioManagerApplyElements(output, 3))
            {
                AudioManagerShutdown(output);
                m_LunaDevice.GetProtocol().ServiceSetAutoPowerOff(autoPowerOffStatus);
                CleanUp();
                throw new Exception("Failed to open and configure the audio-manager for JACK -> OBLE Streaming.");
            }
            output.WriteLine("");
            output.WriteLine("The Luna device is now streaming audio from JACK to OBLE.");
            output.WriteLine("");
            output.WriteLine("You may now unplug the Luna device and the device will continue to stream audio.");
            output.WriteLine("Or you can press the yes button to stop the audio stream and continue.");
            wait = true;
            while (wait)
            {
                // Polls every 100 ms. WaitOne returns true once the yes button event is signalled,
                // and CancellationPending lets the BackgroundWorker end the loop; either ends the
                // wait.
                wait = !m_YesButton.WaitOne(100) && !context.CancellationPending;
            }

            output.WriteLine("Stopping the audio stream.");
            object statusA;
            // Streaming is stopped before the audio manager shutdown that follows.
            result = m_LunaDevice.GetProtocol().AudioManagerStop(out statusA);
            WaitAndCheckResponse("AudioManagerStop", result, ref m_AudioManagerStopStatus);

            AudioManagerShutdown(output);

            output.WriteLine("Restoring Auto Power Off status.");
            // Writes back the value read at the start, which may be 0 if auto power off was
            // already off.
            result = m_LunaDevice.GetProtocol().ServiceSetAutoPowerOff(autoPowerOffStatus);
            if (!result)
            {
                CleanUp();
                throw new Exception("Failed to send ServiceSetAutoPowerOff.");
            }

            CleanUp();
        }

        public string Name { get { return "Jack To Aurora OBLE Range Test"; } }
        #endregion
    }
}
