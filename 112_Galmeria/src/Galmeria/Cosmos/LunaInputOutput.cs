using System;
using System.Collections.Generic;
using System.Linq;

namespace Galmeria.Cosmos
{
    #region Input/ Output Classes
    public partial class LunaDeveloper
    {
        /// <summary>
        /// Thin wrapper over the protocol's input/output commands. Ids are passed on unchanged, and
        /// range checks are left to the device.
        /// </summary>
        public class LunaInputOutput:IDeveloperInputOutput
        {
            #region Member Variables
            private LunaDevice m_Device = null;
            /// <summary>
            /// Local names indexed by output id: 0..2 are the power red/green/blue channels and
            /// 3..5 the status channels. The list order is the id mapping, so entries must not be
            /// reordered.
            /// </summary>
            private List<string> m_AnalogOutputNamesList = new List<string>() {
                "POWER_RED","POWER_GREEN","POWER_BLUE",
                "STATUS_RED","STATUS_GREEN","STATUS_BLUE"
            };
            #endregion
            #region Public Methods
            /// <summary>
            /// Constructor
            /// </summary>
            /// <param name="device"></param>
            public LunaInputOutput(LunaDevice device)
            {
                m_Device = device;
            }
            /// <summary>
            /// Sets the value of an Analog Output
            /// </summary>
            /// <param name="id">Id of the Analog Output</param>
            /// <param name="value">Value to be set</param>
            /// <returns>true if successfull, otherwise false</returns>
            public bool AnalogOutputSet(uint id, int value)
            {
                byte stat;
                // The device status byte is dropped here and in the enable and scaling setters.
                // True only means the protocol call returned true.
                if (m_Device.GetProtocol().InputOutputAnalogOutputSet(id, value, out stat))
                {
                    return true;
                }
                return false;
            }
            /// <summary>
            /// Enables/ disables an Analog Output
            /// </summary>
            /// <param name="id">Id of the Analog Output</param>
            /// <param name="State">0: disable 1: enable the Analog Output</param>
            /// <returns>true if successfull, otherwise false</returns>
            public bool AnalogOutputEnable(uint id, byte State)
            {
                byte stat;
                if (m_Device.GetProtocol().InputOutputAnalogOutputEnable(id, State, out stat))
                {
                    return true;
                }
                return false;
            }
            /// <summary>
            /// Gets information about the Analog Output
            /// </summary>
            /// <param name="Id">Id of the Analog Output to be queried</param>
            /// <param name="Value">Returns the current value</param>
            /// <param name="Min">Returns the minimum value</param>
            /// <param name="Max">Returns teh maximum value</param>
            /// <param name="Type">IO type indicator</param>
            /// <param name="State">Control status</param>
            /// <param name="Descriptor">String with name of IO</param>
            /// <returns>true if successfull, otherwise false</returns>
            public bool AnalogOutputGet(uint Id, out int Value, out int Min, out int Max, out byte Type, out byte State, out char[] Descriptor)
            {
                Value = 0;
                Min = 0;
                Max = 0;
                Type = 0;
                State = 0;
                Descriptor = null;
                if (m_Device.GetProtocol().InputOutputAnalogOutputGet(Id, out Value, out Min, out Max, out Type, out State, out Descriptor))
                {
                    return true;
                }
                return false;
            }
            /// <summary>
            /// Gets the number of Analog Output
            /// </summary>
            /// <param name="Count">Returns the number of Analog Output</param>
            /// <returns>true if successfull, otherwise false</returns>
            public bool AnalogOutputCount(out uint Count)
            {
                Count = 0;
                if (m_Device.GetProtocol().InputOutputAnalogOutputCount(out Count))
                {
                    return true;
                }
                return false;
            }
            /// <summary>
            /// Gets the scaling value of the Analog Output
            /// </summary>
            /// <param name="Id">Id of the Analog Output</param>
            /// <param name="Scaling">Returns the Scaling value</param>
            /// <returns>true if successfull, otherwise false</returns>
            public bool AnalogOutputScalingGet(uint Id, out ushort Scaling)
            {
                Scaling = 0;
                byte stat;
                if (m_Device.GetProtocol().InputOutputAnalogOutputScalingGet(Id, out Scaling, out stat))
                {
                    return true;
                }
                return false;
            }
            /// <summary>
            /// Sets the scaling value of the Analog Output
            /// </summary>
            /// <param name="Id">Id of the Analog Output</param>
            /// <param name="Scaling">Scaling value</param>
            /// <returns>true if successfull, otherwise false</returns>
            public bool AnalogOutputScalingSet(uint Id, ushort Scaling)
            {
                byte stat;
                if (m_Device.GetProtocol().InputOutputAnalogOutputScalingSet(Id, Scaling, out stat))
                {
                    return true;
                }
                return false;
            }
            /// <summary>
            /// Gets the Name of the Analog Output for a given ID
            /// </summary>
            /// <param name="Id">ID of Output</param>
            /// <returns>name of the ID or empty string if invalid Id</returns>
            public string AnalogOutputName(uint Id)
            {
                // Id is unsigned, so only the upper bound needs checking. With the six names, Id 6
                // or larger returns an empty string.
                if (Id < m_AnalogOutputNamesList.Count)
                {
                    return m_AnalogOutputNamesList[(int)Id];
                }
                return string.Empty;
            }
            /// <summary>
            /// Gets number of Analog Inputs
            /// </summary>
            /// <param name="Count">Receives the number</param>
            /// <returns>true if successfull, otherwise false</returns>
            public bool AnalogInputCount(out uint Count)
            {
                // Direct passthrough. Count is whatever the protocol assigns, also when the call
                // fails.
                return m_Device.GetProtocol().InputOutputAnalogInputCount(out Count);
            }
            /// <summary>
            /// Gets the info of an Analog Input
            /// </summary>
            /// <param name="Id">ID of the Analog Input</param>
            /// <param name="Min">Min value</param>
            /// <param name="Max">Max value</param>
            /// <param name="Type">IO Type</param>
            /// <param name="State">IO state</param>
            /// <param name="Descriptor">IO name</param>
            /// <returns>true if successfull, otherwise false</returns>
            public bool AnalogInputInfo(uint Id, out int Min, out int Max, out byte Type,
                out byte State, out char[] Descriptor)
            {
                Min = 0;
                Max = 0;
                Type = 0;
                State = 0;
                Descriptor = null;
                return m_Device.GetProtocol().InputOutputAnalogInputInfo(Id, out Min, out Max, out Type, out State, out Descriptor);
            }
            /// <summary>
            /// Gets the value of an Analog Input
            /// </summary>
            /// <param name="Id">ID of the Analog Input</param>
            /// <param name="Value">Returned value</param>
            /// <param name="Status">Status after call</param>
            /// <returns>true if successfull, otherwise false</returns>
            public bool AnalogInputGet(uint Id, out int Value, out byte Status)
            {
                Value = 0;
                Status = 0;
                return m_Device.GetProtocol().InputOutputAnalogInputGet(Id, out Value, out Status);
            }
            /// <summary>
            /// Enables/ disables an Analog Input
            /// </summary>
            /// <param name="id">ID of the Analog Input</param>
            /// <param name="State">disable/ enable the Analog Input</param>
            /// <param name="Status">Status after the call</param>
            /// <returns>true if successfull, otherwise false</returns>
            public bool AnalogInputEnable(uint id, byte State, out byte Status)
            {
                // Unlike the analog output enable, this passes the device status back to the
                // caller.
                return m_Device.GetProtocol().InputOutputAnalogInputEnable(id, State, out Status);
            }
            #endregion
        }
        #endregion
    }
}
