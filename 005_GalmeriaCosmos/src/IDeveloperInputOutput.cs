/*
 * Declares analog outputs and inputs addressed by a uint id. Each group has a count, an info read
 * and an enable call. Outputs also have a set call, a 16-bit scaling value and a name lookup.
 */
using System;

namespace Galmeria.Cosmos
{
    public interface IDeveloperInputOutput
    {
        #region AnalogOutput
        bool AnalogOutputSet(uint id, int value);
        bool AnalogOutputEnable(uint id, byte State);
        /// <summary>
        /// Min, Max, Type, State and Descriptor are returned together with the current Value in a
        /// single call.
        /// </summary>
        bool AnalogOutputGet(uint Id, out int Value, out int Min, out int Max, out byte Type, out byte State, out char[] Descriptor);
        bool AnalogOutputCount(out uint Count);
        bool AnalogOutputScalingGet(uint id, out UInt16 value);
        bool AnalogOutputScalingSet(uint id, UInt16 value);
        String AnalogOutputName(uint Id);
        #endregion

        #region AnalogInput
        bool AnalogInputCount(out uint Count);
        bool AnalogInputInfo(uint Id, out int Min, out int Max, out byte Type, out byte State, out char[] Descriptor);
        bool AnalogInputGet(uint Id, out int Value, out byte Status);
        bool AnalogInputEnable(uint id, byte State, out byte Status);
        #endregion
    }
}
