/*
 * LunaDeveloper is exported through MEF under the contract name "Luna" as an ICosmosDeveloper, and
 * its importing constructor receives the LunaDevice. The constructor builds one helper object per
 * feature area, all around that same device. Each Get property then hands out its helper only when
 * the device's current mode allows it, and returns null otherwise. The nested OneShotTimer raises
 * a flag once its interval has passed, and the text stream read and write loops poll that flag as
 * their deadline.
 */
using System.ComponentModel.Composition;
using System.Timers;

namespace Galmeria.Cosmos
{
    #region Luna Developer
    /// <summary>
    /// Luna developer 
    /// </summary>
    [Export("Luna", typeof(ICosmosDeveloper))]
    public partial class LunaDeveloper : CosmosDeveloper
    {
        #region Member Variables
        /// <summary>
        /// Each helper is created once in the constructor and kept for the object's lifetime. The
        /// Get properties below only decide whether to expose it; they never rebuild it.
        /// </summary>
        private LunaAuroraRFTest m_AuroraRFTest = null;
        private LunaInputOutput m_InputOutput = null;
        private LunaNautilusGpio m_NautilusGpio = null;
        private LunaBoot m_Boot = null;
        private LunaButton m_Button = null;
        private LunaDebugLog m_DebugLog = null;
        private LunaDevice m_Device = null;
        private LunaAudioConfiguration m_AudioConfiguration = null;
        private LunaDiagnostics m_Diagnostics = null;
        private LunaDeveloperBluetooth m_Bluetooth = null;
        private LunaProductSupport m_ProductSupport = null;
        #endregion
        #region Constructor
        /// <summary>
        /// Constructor.
        /// </summary>
        [ImportingConstructor]
        public LunaDeveloper([Import]LunaDevice device)
        {
            // Every helper receives the same device instance, so all of them reach the hardware
            // through whatever GetProtocol returns for that device.
            m_Device = device;
            m_AuroraRFTest = new LunaAuroraRFTest(device);
            m_InputOutput = new LunaInputOutput(device);
            m_NautilusGpio = new LunaNautilusGpio(device);
            m_Boot = new LunaBoot(device);
            m_Button = new LunaButton(device);
            m_DebugLog = new LunaDebugLog(device);
            m_AudioConfiguration = new LunaAudioConfiguration(device);
            m_Diagnostics = new LunaDiagnostics(device);
            m_Bluetooth = new LunaDeveloperBluetooth(device);
            m_ProductSupport = new LunaProductSupport(device);
        }
        #endregion
        #region Public Methods
        /// <summary>
        /// Gets GPIO class
        /// </summary>
        public override IDeveloperNautilusGpio GetNautilusGpio
        {
            get 
            {
                // DeviceMode is read on every access and not cached. The same LunaDeveloper can
                // therefore return the helper or null depending on the mode at the moment of the
                // call.
                if (m_Device.DeviceMode == EDeviceMode.ueBridge)
                {
                    return m_NautilusGpio;
                }
                return null;
            }
        }
        /// <summary>
        /// Gets Input/ Output class
        /// </summary>
        public override IDeveloperInputOutput GetInputOutput
        {
            get 
            {
                if (m_Device.DeviceMode == EDeviceMode.ueBridge)
                {
                    return m_InputOutput;
                }
                return null;
            }
        }
        /// <summary>
        /// Gets boot class
        /// </summary>
        public override IDeveloperBoot GetBoot
        {
            get 
            {
                // This is the only helper returned in every mode. Its SetDeviceMode runs the boot
                // image that selects DancePad, Button or ueBridge, so it stays reachable whichever
                // mode is current.
                return m_Boot; 
            }
        }
        /// <summary>
        /// Gets button class
        /// </summary>
        public override IDeveloperButton GetButton
        {
            get 
            {
                // This is the only getter tied to Button mode. In ueBridge or DancePad mode
                // callers get null here.
                if (m_Device.DeviceMode == EDeviceMode.Button)
                {
                    return m_Button;
                }
                return null;
            }
        }
        /// <summary>
        /// Gets the diagnostics class (for development only)
        /// </summary>
        public override IDeveloperDiagnostics GetDiagnostics
        {
            get
            {
                if (m_Device.DeviceMode == EDeviceMode.ueBridge)
                {
                    return m_Diagnostics;
                }
                return null;
            }
        }
        /// <summary>
        /// Gets audio configuration class
        /// </summary>
        public override IDeveloperAudioConfiguration GetAudioConfiguration
        {
            get
            {
                if (m_Device.DeviceMode == EDeviceMode.ueBridge)
                {
                    return m_AudioConfiguration;
                }
                return null;
            }
        }
        /// <summary>
        /// Gets debug log class
        /// </summary>
        public override IDeveloperDebugLog GetDebugLog
        {
            get
            {
                // The debug log is the one helper offered in two modes, Button and ueBridge. In
                // DancePad mode it returns null like the rest.
                if (m_Device.DeviceMode == EDeviceMode.Button || 
                    m_Device.DeviceMode == EDeviceMode.ueBridge)
                {
                    return m_DebugLog;
                }
                return null;
            }
        }
        /// <summary>
        /// Gets bluetooth class
        /// </summary>
        public override IDeveloperBluetooth GetBluetooth
        {
            get
            {
                if (m_Device.DeviceMode == EDeviceMode.ueBridge)
                {
                    return m_Bluetooth;
                }
                return null;
            }
        }
        /// <summary>
        /// Gets Aurora RF test class
        /// </summary>
        public override IDeveloperAuroraRFTest GetAuroraRFTest
        {
            get
            {
                if (m_Device.DeviceMode == EDeviceMode.ueBridge)
                {
                    return m_AuroraRFTest;
                }
                return null;
            }
        }
        /// <summary>
        /// Gets product support class
        /// </summary>
        public override IDeveloperProductSupport GetProductSupport
        {
            get
            {
                if( m_Device.DeviceMode == EDeviceMode.ueBridge )
                {
                    return m_ProductSupport;
                }
                return null;
            }
        }
        #endregion
        #region Luna specific protected methods
        /// <summary>
        /// Gets the LUNA protocol
        /// </summary>
        public LunaProtocol GetProtocol
        {
            get
            {
                // This property forwards to the device on each access rather than storing a
                // protocol reference. It always yields whatever the device currently returns.
                return m_Device.GetProtocol();
            }
        }
        #endregion

        #region Timer class
        /// <summary>
        /// Simple timer class for measuring the time since timer started (OneShot)
        /// </summary>
        private class OneShotTimer : System.Timers.Timer
        {
            /// <summary>
            /// True if timer elapsed
            /// </summary>
            public bool m_bElapsed;

            /// <summary>
            /// Constructor
            /// </summary>
            /// <param name="iPeriod">Timer Period in ms</param>
            public OneShotTimer(int iPeriod)
            {
                // With AutoReset off, Elapsed fires only once. After that, m_bElapsed stays true
                // for the rest of this instance's life.
                AutoReset = false;

                // Interval is in milliseconds and System.Timers.Timer requires it to be positive.
                // A timeout of 0 or less throws here instead of expiring at once.
                Interval = iPeriod;
                // Setting Enabled starts the countdown inside the constructor. With a 500 ms read
                // timeout, m_bElapsed turns true roughly 500 ms after the timer is created.
                Enabled = true;

                this.Elapsed += new ElapsedEventHandler(OneShotTimer_Elapsed);
            }
            private void OneShotTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
            {
                // The flag is never cleared. Callers such as AC_TextStreamWrite and
                // AC_TextStreamReadLine get a fresh deadline by creating a new timer for each
                // operation.
                m_bElapsed = true;
            }
        }
        #endregion
    }
    #endregion
}
