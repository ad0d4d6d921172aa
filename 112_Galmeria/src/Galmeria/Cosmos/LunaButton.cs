using System;

namespace Galmeria.Cosmos
{
    public partial class LunaDeveloper
    {
        /// <summary>
        /// Button-mode helpers for codec register reads and button state. GetButton returns this
        /// helper only while the device is in Button mode.
        /// </summary>
        public class LunaButton : IDeveloperButton
        {
            #region Member Variables
            private LunaDevice m_Device = null;

            #endregion
            #region Public Methods
            /// <summary>
            /// Constructor
            /// </summary>
            /// <param name="device"></param>
            public LunaButton(LunaDevice device)
            {
                m_Device = device;
            }
            /// <summary>
            /// Controls the Codec on the echo button
            /// </summary>
            /// <param name="Page">Page of the register</param>
            /// <param name="Address">Address of the register</param>
            /// <param name="Value">contents of the register</param>
            /// <param name="Status">A one code of the event including the I2C status
            /// 0x00:  SUCCESS
            /// 0x01:  FAILURE
            /// 0xD3:  INVALID_ARG_2  invalid page parameter
            /// 0xD4:  INVALID_ARG_3  invalid address parameter
            /// 0xF8:  INVALID_STATE_4  codec not initialized
            /// 0xF6:  INVALID_STATE_2</param>
            /// <returns>true if successfull, otherwise false</returns>
            public bool CodecControlRead(byte Page, byte Address, out byte Value, out byte Status)
            {
                // The return value and Status are independent outputs, so callers must check both.
                if (m_Device.GetProtocol().CodecControlRead(Page, Address, out Value, out Status))
                {
                    return true;
                }
                return false;
            }
            /// <summary>
            /// Gets the number of buttons
            /// </summary>
            /// <param name="Count">Number of buttons</param>
            /// <returns>true if successfull, otherwise false</returns>
            public bool ButtonCount(out uint Count)
            {
                return m_Device.GetProtocol().ButtonCount(out Count);
            }
            /// <summary>
            /// Gets the button data
            /// </summary>
            /// <param name="Id">Id of the requested button</param>
            /// <param name="Input">Current input values</param>
            /// <param name="Stimuli">Current stimuli values</param>
            /// <param name="Mode">Button mode</param>
            /// <param name="Type">Button type</param>
            /// <param name="Descriptor">Button name</param>
            /// <returns>true if successfull, otherwise false</returns>
            public bool ButtonGet(uint Id, out int Input, out int Stimuli, out byte Mode,
                out char[] Type, out char[] Descriptor)
            {
                Input = 0;
                Stimuli = 0;
                Mode = 0;
                Type = null;
                Descriptor = null;
                return m_Device.GetProtocol().ButtonGet(Id, out Input, out Stimuli, out Mode, out Type, out Descriptor);
            }
            /// <summary>
            /// Sets up the button
            /// </summary>
            /// <param name="Id">Id of the button</param>
            /// <param name="Stimuli">Stimuli set-point</param>
            /// <param name="Mode">Button mode</param>
            /// <param name="Status">A one byte state
            /// 0x00:  SUCCESS
            /// 0x01:  FAILURE
            /// 0xD8:  INVALID_ARG_5 (Button index out of range)
            /// 0xD3:  INVALID_ARG_2 (Hardware error)</param>
            /// <returns>true if successfull, otherwise false</returns>
            public bool ButtonSet(uint Id, int Stimuli, byte Mode, out byte Status)
            {
                // The button id is checked by the device, and an out-of-range index comes back as
                // 0xD8 in Status.
                return m_Device.GetProtocol().ButtonSet(Id, Stimuli, Mode, out Status);
            }
            #endregion
        }
    }
}
