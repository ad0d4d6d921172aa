namespace Galmeria.Cosmos
{
    #region Debug Log class
    public partial class LunaDeveloper
    {
        /// <summary>
        /// Debug logger access in Button and ueBridge modes. Every method passes straight to the
        /// protocol, and logger and source ids are not checked here.
        /// </summary>
        private partial class LunaDebugLog : IDeveloperDebugLog
        {
            #region Member Variables
            private LunaDevice m_Device;
            #endregion
            #region Public Methods
            /// <summary>
            /// Constructor
            /// </summary>
            /// <param name="device"></param>
            public LunaDebugLog(LunaDevice device)
            {
                m_Device = device;
            }
            /// <summary>
            /// Gets the number of Debug logger
            /// </summary>
            /// <param name="Count">number of logger</param>
            /// <returns>true if successful, otherwise fals</returns>
            public bool DebugLogCount(out byte Count)
            {
                return m_Device.GetProtocol().DebugLoggerCount(out Count);
            }
            /// <summary>
            /// Gets information about the Debug logger
            /// </summary>
            /// <param name="Id">ID of the logger</param>
            /// <param name="Descriptor">information</param>
            /// <returns>true if successful, otherwise false</returns>
            public bool DebugLogInfo(byte Id, out char[] Descriptor)
            {
                return m_Device.GetProtocol().DebugLoggerInfo(Id, out Descriptor);
            }
            /// <summary>
            /// Gets the number of Sources
            /// </summary>
            /// <param name="Id">ID of logger</param>
            /// <param name="SourceCount">returns number of sources</param>
            /// <returns>true if successful, otherwise false</returns>
            public bool DebugLogSourceCount(byte Id, out byte SourceCount)
            {
                return m_Device.GetProtocol().DebugLoggerSourceCount(Id, out SourceCount);
            }
            /// <summary>
            /// Gets info about the source of a specified logger
            /// </summary>
            /// <param name="Id">ID of logger</param>
            /// <param name="SourceId">ID of source</param>
            /// <param name="Descriptor">Source description</param>
            /// <returns>true if successful, otherwise false</returns>
            public bool DebugLogSourceInfo(byte Id, byte SourceId, out char[] Descriptor)
            {
                return m_Device.GetProtocol().DebugLoggerSourceInfo(Id, SourceId, out Descriptor);
            }
            /// <summary>
            /// Gets the max time
            /// </summary>
            /// <param name="Id">ID of logger</param>
            /// <param name="TicksPerSecond">max time of logger</param>
            /// <returns>true if successful, otherwise false</returns>
            public bool DebugLogTimeResolution(byte Id, out uint TicksPerSecond)
            {
                return m_Device.GetProtocol().DebugLoggerTimeResolution(Id, out TicksPerSecond);
            }
            /// <summary>
            /// Deletes the log
            /// </summary>
            /// <param name="Id">ID of the logger</param>
            /// <param name="Status">state of the call
            /// 0x00:  SUCCESS
            /// 0x01:  FAILURE
            /// 0xFB:  INVALID_STATE_7   If a state change is not currently in progress
            /// 0xDF:  INVALID_ARG_14
            /// 0xD3:  INVALID_ARG_2
            /// 0xE0:  INVALID_ARG_15    Out of allocated resources</param>
            /// <returns>true if successful, otherwise false</returns>
            public bool DebugLogDeleteEntry(byte Id, out byte Status)
            {
                // A transport failure shows as a false return. Device-side errors arrive in Status
                // with the codes listed above.
                return m_Device.GetProtocol().DebugLoggerDeleteEntry(Id, out Status);
            }
            /// <summary>
            /// Gets the time of the logger
            /// </summary>
            /// <param name="Id">ID of the logger</param>
            /// <param name="Time">current time</param>
            /// <returns>true if successful, otherwise false</returns>
            public bool DebugLogTime(byte Id, out uint Time)
            {
                return m_Device.GetProtocol().DebugLoggerTime(Id, out Time);
            }
            #endregion
        }
        #endregion
    }
}
