using System.Collections.Generic;

namespace Syrora.OneApp.Lib.Hal.Session.Contracts.UtlServices
{
    /// <summary>
    /// Contract (version 1.0) defining the get hilogs service.
    /// </summary>
    public sealed class HiLogsServiceV1V0 : UtlService
    {
        /// <inheritdoc />
        public override string Name => "hilogs";

        /// <inheritdoc />
        public override Version Version => new Version(1, 0);

        /// <inheritdoc />
        public override bool Required => false;


        /// <value>
        /// A prefixed path for getting counter log information.
        /// </value>
        public string GetCountersLogInfo => GetContractPath(".get_counters_log_info");
        
        /// <value>
        /// A prefixed path for getting the counters.
        /// </value>
        public string GetCounters => GetContractPath(".get_counters");

        /// <inheritdoc />
        public override IReadOnlyList<string> Events => new List<string>();

        /// <summary>
        /// Keys to relating Counters Log Info
        /// </summary>
        public static class CountersLogInfoKeys
        {
            /// <value>
            /// The maximum number of task-runs (sessions) retained for the daily sessions counters.
            /// </value>
            public static string MaxDailySessions => "max_daily_sessions";

            /// <value>
            /// The maximum number of task-runs (sessions) retained for the monthly sessions counters.
            /// </value>
            public static string MaxMonthlySessions => "max_monthly_sessions";

            /// <value>
            /// The maximum number of task-runs (sessions) retained for the fitting sessions counters.
            /// </value>
            public static string MaxFittingSessions => "max_fitting_sessions";

            /// <value>
            /// The number of recorded daily task-runs stored on the device.
            /// </value>
            public static string AvailableDailySessions => "available_daily_sessions";

            /// <value>
            /// The number of recorded monthly task-runs stored on the device.
            /// </value>
            public static string AvailableMonthlySessions => "available_monthly_sessions";

            /// <value>
            /// The number of recorded task-run last fitting session stored on the device.
            /// </value>
            public static string AvailableFittingSessions => "available_fitting_sessions";

            /// <value>
            /// Timestamp of when the last fitting was run
            /// </value>
            public static string FittingTimestamp => "fitting_timestamp";

            /// <value>
            /// Timestamp of when the counters log was last cleared.
            /// </value>
            public static string LastClearedTimestamp => "last_cleared_timestamp";
        }

        /// <summary>
        /// Keys to different counters
        /// </summary>
        public static class CountersKeys
        {
            /// <value>
            /// Key defining the interval type for which the counter is sampled. 
            /// </value>
            public static string SamplingType => "sampling_type";
            
            /// <value>
            /// Key defining the interval defining how many offsets those counters are sampled from the present day.
            /// </value>
            public static string SessionsFromNow => "sessions_from_now";
            
            /// <value>
            /// Key defining a counter_info
            /// </value>
            public static string CounterInfo => "counter_info";
            
            /// <value>
            /// Key defining a session with attributes like timestamp
            /// </value>
            public static string SessionCounter => "session-counter";
            
            /// <value>
            /// Key defining a charge-time
            /// </value>
            public static string ChargeTime => "charge-time"; 
            
            /// <value>
            /// Key defining the charge-time-recovery
            /// </value>
            public static string ChargeTimeRecovery => "charge-time-recovery"; 
            
            /// <value>
            /// Key defining the power-off-counter
            /// </value>
            public static string PowerOffCounter => "power-off-counter";
            
            /// <value>
            /// Key defining the on-time
            /// </value>
            public static string OnTime => "on-time"; 
            
            /// <value>
            /// Key defining the Charge-time-IDLE
            /// </value>
            public static string ChargeTimeIdle => "charge-time-idle";
        }

        /// <value>
        /// Interval type for which the counter is sampled.
        /// </value>
        public enum SamplingType
        {
            /// <value>
            /// Data is to be sampled for each task-run (day-session).
            /// </value>
            DailySessionSampling,
            
            /// <value>
            /// Data is to be sampled for each month.
            /// </value>
            MonthlySessionSampling,                     

            /// <value>
            /// Data is to be sampled for the session at the last Fitting
            /// </value>
            LastFittingSession,
            TotalCounter = 3,
            SessionLevelCounter = 4,
            DailyLevelCounter = 5                     
        }
    }
    
    /// <summary>
    /// Contract (version 2.0) defining the hilogs
    /// </summary>
    public sealed class HiLogsServiceV2V0 : UtlService
    {
        /// <inheritdoc />
        public override string Name => "hilogs";

        /// <inheritdoc />
        public override Version Version => new Version(2, 0);

        /// <inheritdoc />
        public override bool Required => false;
        
        /// <value>
        /// A prefixed path for getting counter log information.
        /// </value>
        public string GetCountersLogInfo => GetContractPath(".get_counters_log_info");
        
        /// <value>
        /// A prefixed path for getting the counters.
        /// </value>
        public string GetCounters => GetContractPath(".get_counters");

        /// <value>
        /// A path for setting time.
        /// </value>
        public string SetTime => GetContractPath(".set_time");
        
        /// <value>
        /// A path for getting counter metadata.
        /// </value>
        public string GetCounterMetadata => GetContractPath(".get_counter_metadata");

        /// <inheritdoc />
        public override IReadOnlyList<string> Events => new List<string>();

        /// <summary>
        /// Keys to relating Counters Log Info
        /// </summary>
        public static class CountersLogInfoKeys
        {
            /// <value>
            /// The maximum number of task-runs (sessions) retained for the daily sessions counters.
            /// </value>
            public static string MaxDailySessions => "max_daily_sessions";

            /// <value>
            /// The maximum number of task-runs (sessions) retained for the monthly sessions counters.
            /// </value>
            public static string MaxMonthlySessions => "max_monthly_sessions";

            /// <value>
            /// The maximum number of task-runs (sessions) retained for the fitting sessions counters.
            /// </value>
            public static string MaxFittingSessions => "max_fitting_sessions";

            /// <value>
            /// The number of recorded daily task-runs stored on the device.
            /// </value>
            public static string AvailableDailySessions => "available_daily_sessions";

            /// <value>
            /// The number of recorded monthly task-runs stored on the device.
            /// </value>
            public static string AvailableMonthlySessions => "available_monthly_sessions";

            /// <value>
            /// The number of recorded task-run last fitting session stored on the device.
            /// </value>
            public static string AvailableFittingSessions => "available_fitting_sessions";

            /// <value>
            /// Timestamp of when the last fitting was run
            /// </value>
            public static string FittingTimestamp => "fitting_timestamp";

            /// <value>
            /// Timestamp of when the counters log was last cleared.
            /// </value>
            public static string LastClearedTimestamp => "last_cleared_timestamp";
        }

        /// <summary>
        /// Keys to different counters
        /// </summary>
        public static class CountersKeys
        {
            /// <value>
            /// Key defining the interval type for which the counter is sampled. 
            /// </value>
            public static string SamplingType => "sampling_type";
            
            /// <value>
            /// Key defining the interval defining how many offsets those counters are sampled from the present day.
            /// </value>
            public static string SessionsFromNow => "sessions_from_now";
            
            /// <value>
            /// Key defining a counter_info
            /// </value>
            public static string CounterInfo => "counter_info";
            
            /// <value>
            /// Key defining a session with attributes like timestamp
            /// </value>
            public static string SessionCounter => "session-counter";
            
            /// <value>
            /// Key defining a charge-time
            /// </value>
            public static string ChargeTime => "charge-time"; 
            
            /// <value>
            /// Key defining the charge-time-recovery
            /// </value>
            public static string ChargeTimeRecovery => "charge-time-recovery"; 
            
            /// <value>
            /// Key defining the power-off-counter
            /// </value>
            public static string PowerOffCounter => "power-off-counter";
            
            /// <value>
            /// Key defining the on-time
            /// </value>
            public static string OnTime => "on-time"; 
            
            /// <value>
            /// Key defining the Charge-time-IDLE
            /// </value>
            public static string ChargeTimeIdle => "charge-time-idle";
           
            /// <value>
            /// Key defining the own-voice
            /// </value>
            public static string OwnVoice => "own-voice";
            
            /// <value>
            /// Key defining the environment
            /// </value>
            public static string Environment => "environment";
            
            /// <value>
            /// Key defining the usage-duration
            /// </value>
            public static string UsageDuration => "usage-duration";
            
            /// <value>
            /// Key defining the volume-offset
            /// </value>
            public static string VolumeOffset => "volume-offset";
            
            /// <value>
            /// Key defining the streaming-usage
            /// </value>
            public static string StreamingUsage => "streaming-usage";
            
            /// <value>
            /// Key defining the program-usage
            /// </value>
            public static string ProgramUsage => "program-usage";
            
            /// <value>
            /// Key defining the ofbm-attenuation
            /// </value>
            public static string OfbmAttenuation => "ofbm-attenuation";
            
            /// <value>
            /// Key defining the session-timestamp
            /// </value>
            public static string SessionTimestamp => "session-timestamp";

            /// <summary>
            /// Keys to different InputLevelKeys
            /// </summary>
            public static class InputLevelKeys
            {
                /// <value>
                /// Key defining the level-low
                /// </value>
                public static string LevelLow => "level-low";
                
                /// <value>
                /// Key defining the level-medium
                /// </value>
                public static string LevelMedium => "level-medium";
                
                /// <value>
                /// Key defining the level-high
                /// </value>
                public static string LevelHigh => "level-high";
                
                /// <value>
                /// Key defining the signal_noise_low
                /// </value>
                public static string SignalNoiseLow => "snr-low";
                
                /// <value>
                /// Key defining the signal_noise_medium
                /// </value>
                public static string SignalNoiseMedium => "snr-medium";   
                
                /// <value>
                /// Key defining the signal_noise_high
                /// </value>
                public static string SignalNoiseHigh => "snr-high";                
            }

            /// <summary>
            /// Keys to different UsageDurationKeys
            /// </summary>
            public static class UsageDurationKeys
            {
                /// <value>
                /// Key defining the binning for total usage time below 0.5 hours
                /// </value>
                public static string LessThan05Hours => "Less05Hrs";
                
                /// <value>
                /// Key defining the binning for total usage time between 0.5 hours and 2 hours
                /// </value>
                public static string From05To2Hours => "From05To2Hrs";
                
                /// <value>
                /// Key defining the binning for total usage time between 2 hours and 4 hours
                /// </value>
                public static string From2To4Hours => "From2To4Hrs";
                
                /// <value>
                /// Key defining the binning for total usage time between 4 hours and 8 hours
                /// </value>
                public static string From4To8Hours => "From4To8Hrs";

                /// <value>
                /// Key defining the binning for total usage time between 8 hours and 12 hours
                /// </value>
                public static string From8To12Hours => "From8To12Hrs";
                
                /// <value>
                /// Key defining the binning for total usage time between 12 hours and 20 hours
                /// </value>
                public static string From12To20Hours => "From12To20Hrs";
                
                /// <value>
                /// Key defining the binning for total usage time above 20 hours
                /// </value>
                public static string MoreThan20Hours => "MoreThan20Hrs";

            }

            /// <summary>
            /// Keys to different ProgramKeys
            /// </summary>
            public static class ProgramKeys
            {
                /// <value>
                /// Key defining the program usage for program 1
                /// </value>
                public static string Program1 => "P1";
                
                /// <value>
                /// Key defining the program usage for program 2
                /// </value>
                public static string Program2 => "P2";
                
                /// <value>
                /// Key defining the program usage for program 3
                /// </value>
                public static string Program3 => "P3";
                
                /// <value>
                /// Key defining the program usage for program 4
                /// </value>
                public static string Program4 => "P4";
            }
            
            /// <summary>
            /// Keys to different StreamingKeys
            /// </summary>
            public static class StreamingKeys
            {
                /// <value>
                /// Key defining the analog connected stream direction
                /// </value>
                public static string ObleAnalog => "oble-analog";
                /// <value>
                /// Key defining the microphone connected with partner
                /// </value>
                public static string ObleMicPartner => "oble-mic-partner";
                /// <value>
                /// Key defining the microphone connected on the table
                /// </value>
                public static string ObleMicTable => "oble-mic-table";
                /// <value>
                /// Key defining the tv connection stream direction
                /// </value>
                public static string ObleTv => "oble-tv";
                /// <value>
                /// Key defining the bluetooth connection for phone
                /// </value>
                public static string ObleBtPhone => "oble-bt-phone";
                /// <value>
                /// Key defining the bluetooth connection for music
                /// </value>
                public static string ObleBtMusic => "oble-bt-music";
                /// <value>
                /// Key defining the LE one way connection
                /// </value>
                public static string AbleOneWay => "able-one-way";
                /// <value>
                /// Key defining the LE two way connection
                /// </value>
                public static string AbleTwoWay => "able-two-way";
                /// <value>
                /// Key defining the LE asha back connection
                /// </value>
                public static string AshaOneWay => "asha-one-way";
                
            }
            
            /// <summary>
            /// Keys to different ofbm_attenuationKeys
            /// </summary>
            public static class AttenuationKeys
            {
                /// <value>
                /// Key defining the attenuation between 0.1dB and 0.3dB
                /// </value>
                public static string From01To03dB => "From01To03dB";
                /// <value>
                /// Key defining the attenuation between 0.3dB and 0.6dB
                /// </value>
                public static string From03To06dB => "From03To06dB";
                /// <value>
                /// Key defining the attenuation above 0.6dB
                /// </value>
                public static string MoreThan06dB => "MoreThan06dB";
            }
        }

        /// <summary>
        /// Keys for time
        /// </summary>
        public static class SetTimeKeys
        {
            /// <value>
            /// Key for time
            /// </value>
            public static string Time => "time";
        }


        /// <summary>
        /// Keys for counter metadata
        /// </summary>
        public static class CounterMetadataKeys
        {
            /// <value>
            /// Key for counter metadata
            /// </value>
            public static string Metadata => "metadata";
        }

        /// <value>
        /// Interval type for which the counter is sampled.
        /// </value>
        public enum SamplingType
        {
            /// <value>
            /// Data is to be sampled for each task-run (day-session).
            /// </value>
            DailySessionSampling,
            
            /// <value>
            /// Data is to be sampled for each month.
            /// </value>
            MonthlySessionSampling,                     

            /// <value>
            /// Data is to be sampled for the session at the last Fitting
            /// </value>
            LastFittingSession,
            Hourly = 3,
            Daily = 4,
            Weekly = 5                     
        }
    }
    
    
    /// <summary>
    /// Contract (version 2.1) defining the hilogs
    /// </summary>
    public sealed class HiLogsServiceV2V1 : UtlService
    {
        /// <inheritdoc />
        public override string Name => "hilogs";

        /// <inheritdoc />
        public override Version Version => new Version(2, 1);

        /// <inheritdoc />
        public override bool Required => false;
        
        /// <value>
        /// A prefixed path for getting counter log information.
        /// </value>
        public string GetCountersLogInfo => GetContractPath(".get_counters_log_info");
        
        /// <value>
        /// A prefixed path for getting the counters.
        /// </value>
        public string GetCounters => GetContractPath(".get_counters");

        /// <value>
        /// A path for setting time.
        /// </value>
        public string SetTime => GetContractPath(".set_time");
        
        /// <value>
        /// A path for getting counter metadata.
        /// </value>
        public string GetCounterMetadata => GetContractPath(".get_counter_metadata");

        /// <inheritdoc />
        public override IReadOnlyList<string> Events => new List<string>();

        /// <summary>
        /// Keys to relating Counters Log Info
        /// </summary>
        public static class CountersLogInfoKeys
        {
            /// <value>
            /// The maximum number of task-runs (sessions) retained for the daily sessions counters.
            /// </value>
            public static string MaxDailySessions => "max_daily_sessions";

            /// <value>
            /// The maximum number of task-runs (sessions) retained for the monthly sessions counters.
            /// </value>
            public static string MaxMonthlySessions => "max_monthly_sessions";

            /// <value>
            /// The maximum number of task-runs (sessions) retained for the fitting sessions counters.
            /// </value>
            public static string MaxFittingSessions => "max_fitting_sessions";

            /// <value>
            /// The number of recorded daily task-runs stored on the device.
            /// </value>
            public static string AvailableDailySessions => "available_daily_sessions";

            /// <value>
            /// The number of recorded monthly task-runs stored on the device.
            /// </value>
            public static string AvailableMonthlySessions => "available_monthly_sessions";

            /// <value>
            /// The number of recorded task-run last fitting session stored on the device.
            /// </value>
            public static string AvailableFittingSessions => "available_fitting_sessions";

            /// <value>
            /// Timestamp of when the last fitting was run
            /// </value>
            public static string FittingTimestamp => "fitting_timestamp";

            /// <value>
            /// Timestamp of when the counters log was last cleared.
            /// </value>
            public static string LastClearedTimestamp => "last_cleared_timestamp";
        }

        /// <summary>
        /// Keys to different counters
        /// </summary>
        public static class CountersKeys
        {
            /// <value>
            /// Key defining the interval type for which the counter is sampled. 
            /// </value>
            public static string SamplingType => "sampling_type";
            
            /// <value>
            /// Key defining the interval defining how many offsets those counters are sampled from the present day.
            /// </value>
            public static string SessionsFromNow => "sessions_from_now";
            
            /// <value>
            /// Key defining a counter_info
            /// </value>
            public static string CounterInfo => "counter_info";
            
            /// <value>
            /// Key defining a session with attributes like timestamp
            /// </value>
            public static string SessionCounter => "session-counter";
            
            /// <value>
            /// Key defining a charge-time
            /// </value>
            public static string ChargeTime => "charge-time"; 
            
            /// <value>
            /// Key defining the charge-time-recovery
            /// </value>
            public static string ChargeTimeRecovery => "charge-time-recovery"; 
            
            /// <value>
            /// Key defining the power-off-counter
            /// </value>
            public static string PowerOffCounter => "power-off-counter";
            
            /// <value>
            /// Key defining the on-time
            /// </value>
            public static string OnTime => "on-time"; 
            
            /// <value>
            /// Key defining the Charge-time-IDLE
            /// </value>
            public static string ChargeTimeIdle => "charge-time-idle";
           
            /// <value>
            /// Key defining the own-voice
            /// </value>
            public static string OwnVoice => "own-voice";
            
            /// <value>
            /// Key defining the environment
            /// </value>
            public static string Environment => "environment";
            
            /// <value>
            /// Key defining the usage-duration
            /// </value>
            public static string UsageDuration => "usage-duration";
            
			/// <value>
            /// Key defining the volume-offset
            /// </value>
            public static string VolumeOffset => "volume-offset";
            
            /// <value>
            /// Key defining the streaming-usage
            /// </value>
            public static string StreamingUsage => "streaming-usage";
            
            /// <value>
            /// Key defining the program-usage
            /// </value>
            public static string ProgramUsage => "program-usage";
            
            /// <value>
            /// Key defining the ofbm-attenuation
            /// </value>
            public static string OfbmAttenuation => "ofbm-attenuation";
            
            /// <value>
            /// Key defining the session-timestamp
            /// </value>
            public static string SessionTimestamp => "session-timestamp";

            /// <value>
			/// Key defining the power-mgt-status
			/// </value>
			public static string PowerMgtStatus => "power-mgt-status";

			/// <value>
			/// Key defining the sensor-fused-audiology
			/// </value>
			public static string SensorFusedAudiology => "sensor-fused-audiology";
			
			/// <value>
            /// Key defining the wear-time
            /// </value>
            public static string WearTime => "wear-time";
			
		    /// <value>
			/// Key defining the primary-app-version
			/// </value>
			public static string PrimaryAppVersion => "primary-app-version";

            /// <summary>
            /// Keys to different InputLevelKeys
            /// </summary>
            public static class InputLevelKeys
            {
                /// <value>
                /// Key defining the level-low
                /// </value>
                public static string LevelLow => "level-low";
                
                /// <value>
                /// Key defining the level-medium
                /// </value>
                public static string LevelMedium => "level-medium";
                
                /// <value>
                /// Key defining the level-high
                /// </value>
                public static string LevelHigh => "level-high";
                
                /// <value>
                /// Key defining the signal_noise_low
                /// </value>
                public static string SignalNoiseLow => "snr-low";
                
                /// <value>
                /// Key defining the signal_noise_medium
                /// </value>
                public static string SignalNoiseMedium => "snr-medium";   
                
                /// <value>
                /// Key defining the signal_noise_high
                /// </value>
                public static string SignalNoiseHigh => "snr-high";                
            }

            /// <summary>
            /// Keys to different UsageDurationKeys
            /// </summary>
            public static class UsageDurationKeys
            {
                /// <value>
                /// Key defining the binning for total usage time below 0.5 hours
                /// </value>
                public static string LessThan05Hours => "Less05Hrs";
                
                /// <value>
                /// Key defining the binning for total usage time between 0.5 hours and 2 hours
                /// </value>
                public static string From05To2Hours => "From05To2Hrs";
                
                /// <value>
                /// Key defining the binning for total usage time between 2 hours and 4 hours
                /// </value>
                public static string From2To4Hours => "From2To4Hrs";
                
                /// <value>
                /// Key defining the binning for total usage time between 4 hours and 8 hours
                /// </value>
                public static string From4To8Hours => "From4To8Hrs";

                /// <value>
                /// Key defining the binning for total usage time between 8 hours and 12 hours
                /// </value>
                public static string From8To12Hours => "From8To12Hrs";
                
                /// <value>
                /// Key defining the binning for total usage time between 12 hours and 20 hours
                /// </value>
                public static string From12To20Hours => "From12To20Hrs";
                
                /// <value>
                /// Key defining the binning for total usage time above 20 hours
                /// </value>
                public static string MoreThan20Hours => "MoreThan20Hrs";

            }

            /// <summary>
            /// Keys to different ProgramKeys
            /// </summary>
            public static class ProgramKeys
            {
                /// <value>
                /// Key defining the program usage for program 1
                /// </value>
                public static string Program1 => "P1";
                
                /// <value>
                /// Key defining the program usage for program 2
                /// </value>
                public static string Program2 => "P2";
                
                /// <value>
                /// Key defining the program usage for program 3
                /// </value>
                public static string Program3 => "P3";
                
                /// <value>
                /// Key defining the program usage for program 4
                /// </value>
                public static string Program4 => "P4";
            }
            
            /// <summary>
            /// Keys to different StreamingKeys
            /// </summary>
            public static class StreamingKeys
            {
                /// <value>
                /// Key defining the analog connected stream direction
                /// </value>
                public static string ObleAnalog => "oble-analog";
                /// <value>
                /// Key defining the microphone connected with partner
                /// </value>
                public static string ObleMicPartner => "oble-mic-partner";
                /// <value>
                /// Key defining the microphone connected on the table
                /// </value>
                public static string ObleMicTable => "oble-mic-table";
                /// <value>
                /// Key defining the tv connection stream direction
                /// </value>
                public static string ObleTv => "oble-tv";
                /// <value>
                /// Key defining the bluetooth connection for phone
                /// </value>
                public static string ObleBtPhone => "oble-bt-phone";
                /// <value>
                /// Key defining the bluetooth connection for music
                /// </value>
                public static string ObleBtMusic => "oble-bt-music";
                /// <value>
                /// Key defining the LE one way connection
                /// </value>
                public static string AbleOneWay => "able-one-way";
                /// <value>
                /// Key defining the LE two way connection
                /// </value>
                public static string AbleTwoWay => "able-two-way";
                /// <value>
                /// Key defining the LE asha back connection
                /// </value>
                public static string AshaOneWay => "asha-one-way";
                
            }
            
            /// <summary>
            /// Keys to different ofbm_attenuationKeys
            /// </summary>
            public static class AttenuationKeys
            {
                /// <value>
                /// Key defining the attenuation between 0.1dB and 0.3dB
                /// </value>
                public static string From01To03dB => "From01To03dB";
                /// <value>
                /// Key defining the attenuation between 0.3dB and 0.6dB
                /// </value>
                public static string From03To06dB => "From03To06dB";
                /// <value>
                /// Key defining the attenuation above 0.6dB
                /// </value>
                public static string MoreThan06dB => "MoreThan06dB";
            }

            /// <summary>
            /// Keys to different powerMgtStatus
            /// </summary>
            public static class PowerMgtStatusKeys
            {
                /// <value>
				/// Key defining the batteryStatus
				/// </value>
				public static string BatteryStatus => "BatteryStatus";

				/// <value>
				/// Key defining the powerStatus
				/// </value>
				public static string PowerStatus => "PowerStatus";

				/// <value>
				/// Key defining the chargingStatus
				/// </value>
				public static string ChargingStatus => "ChargingStatus";
            }
            
            /// <summary>
            /// Keys to different sensor_fused_audiology
            /// </summary>
            public static class SensorFusedAudiologyKeys
            {
                /// <value>
				/// Key defining the focus_mode
				/// </value>
				public static string FocusMode => "FocusMode";

				/// <value>
				/// Key defining the awareness_mode
				/// </value>
				public static string AwarenessMode => "AwarenessMode";
            }
            
            /// <summary>
            /// Keys to different primary_app_version
            /// </summary>
            public static class PrimaryAppVersionKeys
            {
                /// <value>
                /// Key defining the major
                /// </value>
                public static string Major => "Major";

                /// <value>
                /// Key defining the minor
                /// </value>
                public static string Minor => "Minor";
				
				/// <value>
                /// Key defining the revision
                /// </value>
                public static string Revision => "Revision";
            }
        }

        /// <summary>
		/// Keys for time
		/// </summary>
		public static class SetTimeKeys
		{
			/// <value>
			/// Key for time
			/// </value>
			public static string Time => "time";
		}

		/// <summary>
		/// Keys for counter metadata
		/// </summary>
		public static class CounterMetadataKeys
		{
			/// <value>
			/// Key for counter metadata
			/// </value>
			public static string Metadata => "metadata";
		}
        
        /// <value>
        /// Interval type for which the counter is sampled.
        /// </value>
        public enum SamplingType
        {
            /// <value>
            /// Data is to be sampled for each task-run (day-session).
            /// </value>
            DailySessionSampling,
            
            /// <value>
            /// Data is to be sampled for each month.
            /// </value>
            MonthlySessionSampling,                     

            /// <value>
            /// Data is to be sampled for the session at the last Fitting
            /// </value>
            LastFittingSession,
            Daily = 3,
            Weekly = 4,
            Monthly = 5                     
        }
    }
}
