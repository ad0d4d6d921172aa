/*
 * Runs an interactive check of LEDs and buttons, in which a person watches the device and answers
 * Yes or No. UserConfirm stores each answer in bUserConfirm, which the LED and pin wait loops read
 * and reset to null. Run tests twelve LED settings and then three buttons, and reports progress at
 * 33, 66 and 100. Finally it lists each unconfirmed step collected in szErrorMessage. Cancelling
 * through context ends each wait early, and in most checks this counts as a pass.
 */
using System.ComponentModel;
using System.IO;
using System.Text; 
using System.Threading;

namespace Galmeria.Cosmos
{
    internal class LunaMechanicsTest : OlympusTest, IDiagnosticsTest
    {
        /// <summary>
        /// Collects the description of each refused step; cleared at the start of Run.
        /// </summary>
        private StringBuilder szErrorMessage = new StringBuilder();
        /// <summary>
        /// Last Yes/No answer from UserConfirm; null means none pending.
        /// </summary>
        private bool? bUserConfirm;
        
        private const byte iPORTA = 0;
        private const byte iPORTB = 1;

        /// <summary>
        /// Cleared before and set after the LED checks in TestLeds.
        /// </summary>
        private const byte iGPIO_LEDPOWER = 24;

        private const byte iGPIO_PHONEBTN = 19;
        private const byte iGPIO_VOLUPBTN = 18;
        private const byte iGPIO_VOLDOWNBTN = 21;

        /// <summary>
        /// Each LED colour is shown at 255, then again at 50.
        /// </summary>
        private const byte iLEDPOWERFULL = 255;
        private const byte iLEDPOWERREDUCED = 50;

        /// <summary>
        /// Each colour has a GPIO pin and an analog output id; only the id reaches the hardware in
        /// CheckLed.
        /// </summary>
        private const byte iGPIO_PWRRED = 15;
        private const byte iID_PWRRED = 0;
        private const byte iGPIO_PWRGREEN = 1;
        private const byte iID_PWRGREEN = 1;
        private const byte iGPIO_PWRBLUE = 0;
        private const byte iID_PWRBLUE = 2;

        private const byte iGPIO_STSRED = 16;
        private const byte iID_STSRED = 3;
        private const byte iGPIO_STSGREEN = 17;
        private const byte iID_STSGREEN = 4;
        private const byte iGPIO_STSBLUE = 2;
        private const byte iID_STSBLUE = 5;

        private const byte iGPIOVALUE_CLEARED = 0;
        private const byte iGPIOVALUE_SET = 1;

        private LunaDevice m_LunaDevice;

        #region Helpers

        public LunaMechanicsTest(LunaDevice device)
            : base(device)
        {
            m_LunaDevice = device;
        }

        private void ClearOutputPin(byte Port, byte Pin)
        {
            byte status;
            ValidateOlympus(m_LunaDevice.GetProtocol().NautilusGPIOClearOutputPin(Port, Pin, out status), status, 0);
        }

        private void SetOutputPin(byte Port, byte Pin)
        {
            byte status;
            ValidateOlympus(m_LunaDevice.GetProtocol().NautilusGPIOSetOutputPin(Port, Pin, out status), status, 0);
        }

        /// <summary>
        /// Polls every 100 ms until the pin reads 1 for true or 0 for false. Returns true when
        /// reached or cancelled, false only if the user answers No meanwhile; a Yes does not end
        /// the wait. Reads are validated against status 1, unlike the 0 used for setting and
        /// clearing pins.
        /// </summary>
        private bool PollPinState(byte port, byte pin, bool state)
        {
            if (context.CancellationPending)
            {
                return true;
            }

            // Drops any earlier answer so only one given during this wait can fail it.
            bUserConfirm = null;
            byte status;
            byte pinvalue;
            do
            {
                ValidateOlympus(m_LunaDevice.GetProtocol().NautilusGPIOReadPin(port, pin, out status, out pinvalue), status, 1);
                if ((pinvalue == 1) != state)
                {
                    Thread.Sleep(100);
                }
               
                if (context.CancellationPending)
                {
                    return true;
                }
                
                if (bUserConfirm != null &&  bUserConfirm.Value == false)
                { 
                    return false;
                }
                

            } while ((pinvalue == 1) != state);

            // Clears an answer given in the final pass so the next wait starts fresh.
            bUserConfirm = null;
            return true;
        }

        /// <summary>
        /// Checks a full press and release: with activeHigh true it waits for 1, then for 0. A No
        /// during either wait records the description and returns false, skipping the release wait
        /// if it came first.
        /// </summary>
        private bool CheckPinTransition(byte port, byte pin, bool activeHigh, string description, TextWriter output)
        {
            if (context.CancellationPending)
            {
                return true;
            }

            output.WriteLine(description);

            if (PollPinState(port, pin, activeHigh) == false)
            {
                szErrorMessage.AppendLine(description);
                return false;
            }
            if (PollPinState(port, pin, !activeHigh) == false)
            {
                szErrorMessage.AppendLine(description);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Lights the LED chosen by id at the given intensity and waits: Yes passes, No fails and
        /// records the description, cancel passes without a record.
        /// </summary>
        private bool CheckLed(byte port, byte pin, uint id, byte intensity, string description, TextWriter output)
        {
            byte status = 0;
            
            bool bConfirm = false;
            //Yes/No confirmation return code
            bool bResult = false;

            if (context.CancellationPending)
            {
                return true;
            }
        
            // Set the specified LED to the desired intensity
            m_LunaDevice.GetProtocol().InputOutputAnalogOutputEnable(id, 1, out status);
            m_LunaDevice.GetProtocol().InputOutputAnalogOutputSet(id, intensity, out status);

            output.WriteLine(description);  

            // Ends on an answer or a cancel; an answer is reset to null once read, and each pass
            // without one sleeps 100 ms.
            do 
            {
                if (bUserConfirm != null)
                {
                    if (bUserConfirm.Value)
                    {
                        bResult = true;
                    }
                    else
                    {
                        bConfirm = true;
                    }

                    bUserConfirm = null;
                }
                else
                {
                    Thread.Sleep(100);
                }
                if (context.CancellationPending)
                {
                    bConfirm = true;
                }
            

            } while (!bResult && !bConfirm);
            
            // Reset the LED and disable intensity control
            m_LunaDevice.GetProtocol().InputOutputAnalogOutputSet(id, 0, out status);
            m_LunaDevice.GetProtocol().InputOutputAnalogOutputEnable(id, 0, out status);
            if (context.CancellationPending)
            {
                //Tests cannot be confirmed
                return true;
            }
            if (!bResult)
            {
                szErrorMessage.AppendLine(description);
            }

            return bResult;
        }

        /// <summary>
        /// Runs all twelve checks even after failures, so each refused one is listed. A cancel
        /// before starting returns false, unlike TestButtons; a cancel during the checks makes each
        /// remaining CheckLed pass.
        /// </summary>
        private bool TestLeds(TextWriter output)
        {
            bool bResult = true;
            
            if (context.CancellationPending)
            {
                return false;
            }
        
            output.WriteLine("Now testing all LEDs. Confirm each LED is working by pressing the 'Yes' or 'No' button.");
            ClearOutputPin(iPORTA, iGPIO_LEDPOWER);
        
            if (!CheckLed(iPORTA, iGPIO_PWRBLUE, iID_PWRBLUE, iLEDPOWERFULL, "Power LED is blue", output))
            {
                bResult = false;
            }
            if (!CheckLed(iPORTA, iGPIO_PWRBLUE, iID_PWRBLUE, iLEDPOWERREDUCED, "Power LED is still blue with low intensity", output))
            {
                bResult = false;
            }
            if (!CheckLed(iPORTA, iGPIO_PWRRED, iID_PWRRED, iLEDPOWERFULL, "Power LED is red", output))
            {
                bResult = false;
            }
            if (!CheckLed(iPORTA, iGPIO_PWRRED, iID_PWRRED, iLEDPOWERREDUCED, "Power LED is still red with low intensity", output))
            {
                bResult = false;
            }
            if (!CheckLed(iPORTA, iGPIO_PWRGREEN, iID_PWRGREEN, iLEDPOWERFULL, "Power LED is green", output))
            {
                bResult = false;
            }
            if (!CheckLed(iPORTA, iGPIO_PWRGREEN, iID_PWRGREEN, iLEDPOWERREDUCED, "Power LED is still green with low intensity", output))
            {
                bResult = false;
            }

            if (!CheckLed(iPORTA, iGPIO_STSBLUE, iID_STSBLUE, iLEDPOWERFULL, "Status LED is blue", output))
            {
                bResult = false;
            }
            if (!CheckLed(iPORTA, iGPIO_STSBLUE, iID_STSBLUE, iLEDPOWERREDUCED, "Status LED is still blue with low intensity", output))
            {
                bResult = false;
            }
            if (!CheckLed(iPORTA, iGPIO_STSRED, iID_STSRED, iLEDPOWERFULL, "Status LED is red", output))
            {
                bResult = false;
            }
            if (!CheckLed(iPORTA, iGPIO_STSRED, iID_STSRED, iLEDPOWERREDUCED, "Status LED is still red with low intensity", output))
            {
                bResult = false;
            }
            if (!CheckLed(iPORTA, iGPIO_STSGREEN, iID_STSGREEN, iLEDPOWERFULL, "Status LED is green", output))
            {
                bResult = false;
            }
            if (!CheckLed(iPORTA, iGPIO_STSGREEN, iID_STSGREEN, iLEDPOWERREDUCED, "Status LED is still green with low intensity", output))
            {
                bResult = false;
            }
            SetOutputPin(iPORTA, iGPIO_LEDPOWER);

            return bResult;
        }

        /// <summary>
        /// Each button must read 1 when pushed and 0 when released; a No skips only that button and
        /// marks it unconfirmed.
        /// </summary>
        private bool TestButtons(TextWriter output)
        {
            if (context.CancellationPending)
            {
                // Buttons are not tested
                return true;
            }
            bool bResult = true;

            output.WriteLine("Now testing all buttons. To skip a single button-test press the 'No' button");
            if (!CheckPinTransition(iPORTA, iGPIO_PHONEBTN, true, "Push and release phone button", output))
            {
                bResult = false;
            }

            if (!CheckPinTransition(iPORTA, iGPIO_VOLUPBTN, true, "Push and release volume up button", output))
            {
                bResult = false;
            }

            if (!CheckPinTransition(iPORTA, iGPIO_VOLDOWNBTN, true, "Push and release volume down button", output))
            {
                bResult = false;
            }

            return bResult;
        }

        /// <summary>
        /// Returns true in every case; after the instructions it calls AutoPowerOffSet with false
        /// and then with true.
        /// </summary>
        private bool TestConnections(TextWriter output)
        {
            // Check AutoPowerOff
            if (context.CancellationPending)
            {
                return true;
            }
            bool bResult = true;
            output.WriteLine("Now testing all connections. The test can be skipped by pressing the 'Cancel' button.");
            output.WriteLine("AutoPower is being turned off - device must be attached to battery.");
            ((CosmosDevice)this.Device).Developer.GetBoot.AutoPowerOffSet(false);
            ((CosmosDevice)this.Device).Developer.GetBoot.AutoPowerOffSet(true);
            output.WriteLine("AutoPower is being turned off - device must be attached to battery.");

            return bResult;
        }

        #endregion

        #region IDiagnosticsTest Members

        /// <summary>
        /// Stores context for the helpers, clears earlier errors and any pending answer, then runs
        /// the LED and button stages.
        /// </summary>
        public void Run(BackgroundWorker context, DoWorkEventArgs eventArgs, TextWriter output)
        {
            bool noError = true;
            this.context = context;
            szErrorMessage.Clear();

            bUserConfirm = null;

            output.WriteLine("Testing is starting - to cancel the test press 'Cancel'");
            
            noError = TestLeds(output);
            context.ReportProgress(33);
            
            // TestButtons sits before the && so it still runs when the LED stage failed.
            noError = TestButtons(output) && noError;
            context.ReportProgress(66);

            // Lists the unconfirmed steps and waits 1 s before final progress is reported.
            if (!noError)
            {
                output.WriteLine();
                output.WriteLine("The following tests were not confirmed:");
                output.WriteLine(szErrorMessage.ToString());
                Thread.Sleep(1000);
            }
    
            context.ReportProgress(100);
        }

        public bool RequiresUserConfirm
        {
            get { return true; }
        }

        /// <summary>
        /// PollPinState discards an answer given before it starts, but CheckLed takes one still
        /// pending.
        /// </summary>
        public void UserConfirm(bool value)
        {
            bUserConfirm = value;
        }

        #endregion
        #region IDiagnosticsItem Members
        public string Name
        {
            get { return "Mechanics Test"; }
        }
        #endregion
    }
}
