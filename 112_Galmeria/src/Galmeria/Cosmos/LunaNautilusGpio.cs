using System.Collections.Generic;

namespace Galmeria.Cosmos
{
    #region GPIO Classes
    public partial class LunaDeveloper
    {
        /// <summary>
        /// Board-aware GPIO access. Pin reads and writes go straight to the protocol, with port and
        /// pin truncated to bytes. Only the port count, pin count and pin names depend on the board
        /// table.
        /// </summary>
        public class LunaNautilusGpio:IDeveloperNautilusGpio
        {
            #region Member Variables
            private LunaDevice m_Device = null;
            #endregion
            #region Private Methods
            /// <summary>
            /// Reads the board name from the device once and caches it. An empty result leaves the
            /// cache empty, so the next call asks the device again.
            /// </summary>
            private void CheckBoardName()
            {
                if (m_sBoard == string.Empty) //board name not yet known
                {
                    string sBoard;
                    m_Device.GetBoard(out sBoard);
                    m_sBoard = sBoard;
                }
            }
            #endregion
            #region Public Methods
            /// <summary>
            /// Name of the board
            /// </summary>
            private string m_sBoard = string.Empty;
            /// <summary>
            /// Dictionary with all available boards
            /// </summary>
            private Dictionary<string, CBoardDefinition> m_Boards = new Dictionary<string, CBoardDefinition>();
            /// <summary>
            /// Constructor
            /// </summary>
            /// <param name="device"></param>
            public LunaNautilusGpio(LunaDevice device)
            {
                // Dictionary.Add throws on a duplicate key, so every board string must be unique.
                // Several revisions map to the same definition class, e.g. Rev07, Rev08 and
                // Rev081.
                m_Device = device;
                //Add all available boards here
                m_Boards.Add("AudioClip-Rev01", new CBoardDefinitionAudioClip());
                m_Boards.Add("AudioClip-Rev04", new CBoardDefinitionAudioClip04());
                m_Boards.Add("AudioClip-Rev06", new CBoardDefinitionAudioClip06());
                m_Boards.Add("AudioClip-Rev07", new CBoardDefinitionAudioClip07());
                m_Boards.Add("AudioClip-Rev08", new CBoardDefinitionAudioClip07());
                m_Boards.Add("AudioClip-Rev081", new CBoardDefinitionAudioClip07());
                m_Boards.Add("NwtEvaluation-Rev00", new CBoardDefinitionNwtEvaluation());
                m_Boards.Add("NwtEvaluation-Rev01", new CBoardDefinitionNwtEvaluation());
                m_Boards.Add("AC-NEWT-Rev01", new CBoardDefinitionACNEWT01());
            }
            /// <summary>
            /// Gets single pin configuration
            /// </summary>
            /// <param name="port">GPIO port number</param>
            /// <param name="pin">GPIO pin number</param>
            /// <param name="Config">GPIO pin configuration</param>
            /// <param name="Status">A one byte status code:
            /// 0x00:  SUCCESS
            /// 0x01:  FAILURE
            /// 0xD3:  INVALID_ARG_2  GPIO port parameter out of range
            /// 0xD8:  INVALID_ARG_7  GPIO pin parameter out of range
            /// 0xF6:  INVALID_STATE_2
            /// 0xF9:  INVALID_STATE_5  GPIO operation not supported</param>
            /// <returns>true if successfull, otherwise false</returns>
            public bool ReadPinConfig(int port, int pin, out int Config, out int Status, out int Periph)
            {
                Periph = 0;
                byte stat;
                byte conf;
                // Two separate requests are made, configuration first and then peripheral. If this
                // first one fails, every output is 0. Since 0 is also the SUCCESS code, check the
                // return value before Status.
                if (!m_Device.GetProtocol().NautilusGPIOReadPinConfig((byte)port, (byte)pin, out stat, out conf))
                {
                    Config = 0;
                    Status = 0;
                    return false;
                }
                Config = conf;
                Status = stat;
                byte stat1;
                byte peri;
                // If only this second request fails, Config and Status keep the values from the
                // first request, Periph is 0 and the method still returns false. The status byte
                // of this second request is never reported.
                if (!m_Device.GetProtocol().NautilusGPIOReadPinPeriph((byte)port, (byte)pin, out stat1, out peri))
                {
                    Periph = 0;
                    return false;
                }
                Periph = peri;
                return true;
            }
            /// <summary>
            /// Gets single pin value
            /// </summary>
            /// <param name="port">GPIO port number</param>
            /// <param name="pin">GPIO pin number</param>
            /// <param name="Value">GPIO pin value</param>
            /// <param name="Status">A one byte status code:
            /// 0x00:  SUCCESS
            /// 0x01:  FAILURE
            /// 0xD3:  INVALID_ARG_2  GPIO port parameter out of range
            /// 0xD8:  INVALID_ARG_7  GPIO pin parameter out of range
            /// 0xF9:  INVALID_STATE_5</param>
            /// <returns>true if successfull, otherwise false</returns>
            public bool ReadPinValue(int port, int pin, out int Value, out int Status)
            {
                byte stat;
                byte value;
                // On a transport failure Value and Status are both 0, which reads like SUCCESS, so
                // the return value has to be checked first.
                if (!m_Device.GetProtocol().NautilusGPIOReadPin((byte)port, (byte)pin, out stat, out value))
                {
                    Value = 0;
                    Status = 0;
                    return false;
                }
                Value = value;
                Status = stat;
                return true;
            }
            /// <summary>
            /// Sets single pin configuration
            /// </summary>
            /// <param name="port">GPIO port number</param>
            /// <param name="pin">GPIO pin number</param>
            /// <param name="configMode">GPIO pin configuration</param>
            /// <returns>true if successfull, otherwise false</returns>
            public bool WritePinConfig(int port, int pin, int configMode)
            {
                byte stat;
                // The device status byte is discarded. The result only shows whether the protocol
                // call went through.
                if (!m_Device.GetProtocol().NautilusGPIOConfigurePin((byte)port, (byte)pin, (byte)configMode, out stat))
                {
                    return false;
                }
                return true;
            }
            /// <summary>
            /// Sets single pin value
            /// </summary>
            /// <param name="port">GPIO port number</param>
            /// <param name="pin">GPIO pin number</param>
            /// <param name="value">GPIO pin value</param>
            /// <returns>true if successfull, otherwise false</returns>
            public bool WritePinValue(int port, int pin, int value)
            {
                byte stat;
                // Only 0 clears and 1 sets the pin. Any other value sends nothing and still
                // returns true.
                if (value == 0)
                {
                    if (!m_Device.GetProtocol().NautilusGPIOClearOutputPin((byte)port, (byte)pin, out stat))
                    {
                        return false;
                    }
                }
                else if (value == 1)
                {
                    if (!m_Device.GetProtocol().NautilusGPIOSetOutputPin((byte)port, (byte)pin, out stat))
                    {
                        return false;
                    }
                }
                return true;
            }
            /// <summary>
            /// Gets number ofports
            /// </summary>
            /// <returns>number of ports</returns>
            public int PortCount()
            {
                // An unknown or unreported board name yields 0 ports, 0 pins and an empty pin name
                // rather than an error.
                CheckBoardName();
                if (m_Boards.ContainsKey(m_sBoard))
                {
                    return m_Boards[m_sBoard].PortCount();
                }
                return 0;
            }
            /// <summary>
            /// Gets number of pins for a given port
            /// </summary>
            /// <param name="port">GPIO port number</param>
            /// <returns>number of pins, or -1 for invalid port</returns>
            public int PinCount(int port)
            {
                CheckBoardName();
                if (m_Boards.ContainsKey(m_sBoard))
                {
                    // For an invalid port the board definition decides the result. A 0 from this
                    // method means the board itself is unknown.
                    return m_Boards[m_sBoard].PinCount(port);
                }
                return 0;
            }
            /// <summary>
            /// Gets name of a pin for a given port
            /// </summary>
            /// <param name="port">GPIO port number</param>
            /// <param name="pin">GPIO pin number</param>
            /// <returns>pin name, or empty string for invalid port</returns>
            public string PinName(int port, int pin)
            {
                CheckBoardName();
                if (m_Boards.ContainsKey(m_sBoard))
                {
                    return m_Boards[m_sBoard].PinName(port, pin);
                }
                return "";
            }
            #endregion
        }
        #endregion
    }
}
