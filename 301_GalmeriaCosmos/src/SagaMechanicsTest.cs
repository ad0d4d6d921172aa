/*
 * Runs an interactive mechanics test on a BackgroundWorker. It lights each LED in turn and waits
 * for the operator's Yes or No, then watches button and connector pins for a press and release.
 * The UI side delivers answers through UserConfirm into the shared UserConfirmation field, which
 * the worker loops poll every 100 ms. Most steps end early with a passing result on cancellation.
 * Descriptions of unconfirmed steps collect in ErrorMessage for the summary that Run prints.
 */
using System;
using System.ComponentModel;
using System.Text;
using System.IO;
using System.Threading;

namespace Galmeria.Cosmos
{
    class SagaMechanicsTest : OlympusTest, IDiagnosticsTest
    {
        public SagaMechanicsTest(SagaDevice device)
            : base(device as OlympusDevice)
        {
            m_SagaDevice = device;
        }

        /// <summary>
        /// Uses the GPIO clear call of the Olympus protocol, and ValidateOlympus checks the result
        /// against an expected status of 0.
        /// </summary>
        void ClearOutputPin(byte Port, byte Pin)
        {
            byte status;
            ValidateOlympus(((OlympusDevice)m_SagaDevice).GetOlympusProtocol().NautilusGPIOClearOutputPin(Port, Pin, out status), status, 0);
        }

        void SetOutputPin(byte Port, byte Pin)
        {
            byte status;
            ValidateOlympus(((OlympusDevice)m_SagaDevice).GetOlympusProtocol().NautilusGPIOSetOutputPin(Port, Pin, out status), status, 0);
        }

        // poll the port/pin state until it becomes state
        // this approach avoids having to pay consideration to timing issues w/ respect to the UI thread
        bool PollPinState(byte port, byte pin, bool state)
        {
            // A pending cancellation returns true so that the step is not listed as failed.
            if (context.CancellationPending)
            {
                return true;
            }

            // prepare to poll the state
            UserConfirmation = null;

            byte status;
            byte value;

            // poll the state...
            do
            {
                // read the value of the pin
                ValidateOlympus(((OlympusDevice)m_SagaDevice).GetOlympusProtocol().NautilusGPIOReadPin(port, pin, out status, out value), status, (byte)NEWT.ExitStatus.OK);

                // if the value of the pin has not changed to the state we want, wait and try again
                // we only check every 0.1s in order to not hammer the NEWT with requests
                if (((value == GPIOVALUE_SET) != state))
                {
                    // Example with state true: a read of 0 gives (0 == 1) != true, so the loop
                    // sleeps and reads again, while a read of 1 ends the loop.
                    Thread.Sleep(100);
                }

                // we're done if we got canceled, so check for this first
                if (context.CancellationPending)
                {
                    return true;
                }
                // are we done because an error has occured?
                // exit the loop now
                if (UserConfirmation.HasValue && (UserConfirmation.Value == false))
                {
                    // A 'No' answer aborts the wait with false. A 'Yes' answer is ignored here,
                    // and only the pin level ends the wait.
                    return false;
                }
            }
            while ((value == GPIOVALUE_SET) != state);
            // Cleared so that an answer given during this wait does not carry into the next step.
            UserConfirmation = null;
            return true;
        }

        /// <summary>
        /// Waits for the pin to reach its active level and then return to the inactive level. With
        /// activeHigh false, as used for the connector pins, low is the active level.
        /// </summary>
        bool CheckPinTransition(byte port, byte pin, bool activeHigh, string description, TextWriter output)
        {
            if (context.CancellationPending)
            {
                return true;
            }

            // write down what we expect
            output.WriteLine(description);

            // spin until the pin turns active
            if (PollPinState(port, pin, activeHigh) == false)
            {
                // The description goes into Run's summary whenever the operator answers No during
                // either wait.
                ErrorMessage.AppendLine(description);
                return false;
            }
            if (PollPinState(port, pin, !activeHigh) == false)
            {
                ErrorMessage.AppendLine(description);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Switches the LED's analog output to override mode at the given intensity, waits for an
        /// answer or cancellation, then sets the output to 0 and back to automatic mode; the status
        /// bytes of these calls are not checked. An answer already pending in UserConfirmation when
        /// the LED is lit is taken as the answer for this LED.
        /// </summary>
        bool CheckLed(byte port, byte pin, uint id, byte intensity, string description, TextWriter output)
        {
            byte status = 0;
            bool isCanceled = false;
            bool isConfirmed = false;
            if (context.CancellationPending)
            {
                return true;
            }
            ((OlympusDevice)m_SagaDevice).GetOlympusProtocol().InputOutputAnalogOutputEnable(id, (byte)NEWT.eLedConfig.Override, out status);
            ((OlympusDevice)m_SagaDevice).GetOlympusProtocol().InputOutputAnalogOutputSet(id, intensity, out status);
            output.WriteLine(description);
            do
            {
                if (UserConfirmation.HasValue)
                {
                    if (UserConfirmation.Value == true)
                    {
                        isConfirmed = true;
                    }
                    else
                    {
                        isCanceled = true;
                    }
                    // The answer is consumed so that it is not reused for the next LED.
                    UserConfirmation = null;
                }
                else
                {
                    Thread.Sleep(100);
                }
                if (context.CancellationPending)
                {
                    isCanceled = true;
                }
            } while (!isConfirmed && !isCanceled);
            ((OlympusDevice)m_SagaDevice).GetOlympusProtocol().InputOutputAnalogOutputSet(id, 0, out status);
            ((OlympusDevice)m_SagaDevice).GetOlympusProtocol().InputOutputAnalogOutputEnable(id, (byte)NEWT.eLedConfig.Automatic, out status);
            // A cancellation returns true only after the LED has been switched off and handed back
            // to automatic mode.
            if (context.CancellationPending)
            {
                return true;
            }
            if (isConfirmed == false)
            {
                ErrorMessage.AppendLine(description);
            }
            return isConfirmed;
        }

        bool TestLeds(TextWriter output)
        {
            bool IsPassed = true;

            // Each colour is shown twice, first at 255 and then at 50, which is about a fifth of
            // full value.
            Byte LedPowerFull = LEDPOWERFULL;
            Byte LedPowerReduced = LEDPOWERREDUCED;

            // Unlike the other steps, a cancellation pending at entry returns false here, and the
            // LEDPOWER pin is then left untouched.
            if (context.CancellationPending)
            {
                return false;
            }

            output.WriteLine("Now testing all LEDs. Confirm each LED is working by pressing the \'Yes\' or \'No\' button.");

            // The LEDPOWER pin is driven low for the whole LED sequence and set high again after
            // it, including when individual checks were cancelled.
            ClearOutputPin(PORTA, GPIO_LEDPOWER);

            // Every check runs even after an earlier failure, so a single pass collects all
            // unconfirmed LEDs.
            if (CheckLed(PORTA, GPIO_PWRBLUE, ID_PWRBLUE, LedPowerFull, "Power LED is blue", output) == false)
            {
                IsPassed =  false;
            }
            if (CheckLed(PORTA, GPIO_PWRBLUE, ID_PWRBLUE, LedPowerReduced, "Power LED is still blue with low intensity", output) == false)
            {
                IsPassed = false;
            }
            if (CheckLed(PORTA, GPIO_PWRRED, ID_PWRRED, LedPowerFull, "Power LED is red", output) == false)
            {
                IsPassed = false;
            }
            if (CheckLed(PORTA, GPIO_PWRRED, ID_PWRRED, LedPowerReduced, "Power LED is still red with low intensity", output) == false)
            {
                IsPassed = false;
            }
            if (CheckLed(PORTA, GPIO_PWRGREEN, ID_PWRGREEN, LedPowerFull, "Power LED is green", output) == false)
            {
                IsPassed = false;
            }
            if (CheckLed(PORTA, GPIO_PWRGREEN, ID_PWRGREEN, LedPowerReduced, "Power LED is still green with low intensity", output) == false)
            {
                IsPassed = false;
            }
            if (CheckLed(PORTA, GPIO_STSBLUE, ID_STSBLUE, LedPowerFull, "Status LED is blue", output) == false)
            {
                IsPassed = false;
            }
            if (CheckLed(PORTA, GPIO_STSBLUE, ID_STSBLUE, LedPowerReduced, "Status LED is still blue with low intensity", output) == false)
            {
                IsPassed = false;
            }
            if (CheckLed(PORTA, GPIO_STSRED, ID_STSRED, LedPowerFull, "Status LED is red", output) == false)
            {
                IsPassed = false;
            }
            if (CheckLed(PORTA, GPIO_STSRED, ID_STSRED, LedPowerReduced, "Status LED is still red with low intensity", output) == false)
            {
                IsPassed = false;
            }
            if (CheckLed(PORTA, GPIO_STSGREEN, ID_STSGREEN, LedPowerFull, "Status LED is green", output) == false)
            {
                IsPassed = false;
            }
            if (CheckLed(PORTA, GPIO_STSGREEN, ID_STSGREEN, LedPowerReduced, "Status LED is still green with low intensity", output) == false)
            {
                IsPassed = false;
            }

            SetOutputPin(PORTA, GPIO_LEDPOWER);
            return IsPassed;
        }

        bool TestButtonsAndConnectors(TextWriter output)
        {
            bool IsPassed = true;
            if (context.CancellationPending)
            {
                return true;
            }

            output.WriteLine("Now testing all buttons. To skip a single button-test press the \'No\' button");
            // The buttons use activeHigh true and the Jack and DAI connector pins use false, so
            // for a connector the pin must read low and then high again.
            if (CheckPinTransition(PORTA, GPIO_MULTI_FUNCTION, true, "Push and release the multi function button", output) == false)
            {
                IsPassed = false;
            }
            if (CheckPinTransition(PORTA, GPIO_TCOIL, true, "Push and release the T-Coil button", output) == false)
            {
                IsPassed =  false;
            }
            if (CheckPinTransition(PORTB, GPIO_JACK_CONNECTED, false, "Insert and remove the Jack connector", output) == false)
            {
                IsPassed = false;
            }
            if (CheckPinTransition(PORTA, GPIO_DAI_CONNECTED, false, "Insert and remove the DAI connector", output) == false)
            {
                IsPassed = false;
            }
            return IsPassed;
        }

        public void Run(BackgroundWorker context, DoWorkEventArgs eventArgs, TextWriter output)
        {
            bool passed = true;
            // Stored for the helper methods, which read CancellationPending from it.
            this.context = context;
            // Failures from earlier runs and any stray answer are cleared before the first step.
            ErrorMessage.Clear();
            UserConfirmation = null;
            output.WriteLine("Testing is starting - to cancel the test press \'Cancel\'");
            passed = TestLeds(output);
            context.ReportProgress(33);
            // The button test is called before && so that it still runs when the LED test failed;
            // putting passed first would skip it.
            passed = TestButtonsAndConnectors(output) && passed;
            context.ReportProgress(66);
            if (passed == false)
            {
                output.WriteLine();
                output.WriteLine("The following tests were not confirmed:");
                output.WriteLine(ErrorMessage.ToString());
                // Keeps the worker running for one second after the summary is written, before
                // progress is reported as 100.
                Thread.Sleep(1000);
            }
            context.ReportProgress(100);
        }

        public bool RequiresUserConfirm
        {
            get { return true; }
        }

        public void UserConfirm(bool value)
        {
            // Called from the UI side; the worker loops poll this value and reset it to null after
            // using it.
            UserConfirmation = value;
        }

        public string Name
        {
            get { return "Mechanics Test"; }
        }

        StringBuilder ErrorMessage = new StringBuilder();
        SagaDevice m_SagaDevice;
        /// <summary>
        /// null means no answer yet, true means Yes and false means No.
        /// </summary>
        bool? UserConfirmation;

        // pin-specific GPIO constants
        const byte PORTA = 0;
        const byte PORTB = 1;
        const byte GPIO_TCOIL = 18;
        const byte GPIO_MULTI_FUNCTION = 19;
        const byte GPIO_JACK_CONNECTED = 0;
        const byte GPIO_DAI_CONNECTED = 9;
        const byte GPIO_LEDPOWER = 24;
        const byte LEDPOWERFULL = 255;
        const byte LEDPOWERREDUCED = 50;

        // led-specific GPIO constants
        const byte GPIO_PWRRED = 15;
        /// <summary>
        /// ID_ values are analog output ids and match the order of SagaInputOutput's name list; the
        /// GPIO_ values are the port A pin numbers passed alongside them.
        /// </summary>
        const byte ID_PWRRED = 0;
        const byte GPIO_PWRGREEN = 1;
        const byte ID_PWRGREEN = 1;
        const byte GPIO_PWRBLUE = 0;
        const byte ID_PWRBLUE = 2;
        const byte GPIO_STSRED = 16;
        const byte ID_STSRED = 3;
        const byte GPIO_STSGREEN = 17;
        const byte ID_STSGREEN = 4;
        const byte GPIO_STSBLUE = 2;
        const byte ID_STSBLUE = 5;

        const byte GPIOVALUE_CLEARED = 0;
        /// <summary>
        /// Raw pin reads are compared with this value, and any other reading counts as not set.
        /// </summary>
        const byte GPIOVALUE_SET = 1;
    }
}
