/*
 * Builds a snapshot of the watch's localized interface texts when the object is constructed. The
 * constructor stores the localizer, takes the current time from the date provider as the
 * timestamp, and then fills a dictionary that maps watch-side keys to localized strings. Timestamp
 * and Resources carry JSON property names, so the object can be serialized directly, as
 * WatchEncoder's overload for this type does. The strings are fixed at creation time, so texts in
 * another language need a new instance.
 */
using System;
using Syrora.OneApp.Lib.InternalFramework.DateTime;
using Syrora.OneApp.Lib.UI.Translations.Contracts;
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Syrora.OneApp.Module.WatchIntegration.Core.Language
{
    /// <summary>
    /// Class responsible for constructing language JSON.
    /// </summary>
    public class WatchLanguageResponse
    {
        /// <summary>
        /// The date when the response was built.
        /// </summary>
        [JsonPropertyName("timestamp")]
        public DateTime Timestamp { get; }

        /// <summary>
        /// The localized string resources.
        /// </summary>
        [JsonPropertyName("resources")]
        public Dictionary<string, string> Resources { get; }

        #region Private fields 
        
        /// <summary>
        /// Read only by PrepareStrings. Because it is a private field, System.Text.Json leaves it
        /// out of the serialized output.
        /// </summary>
        private readonly ILocalizer _localizer; 

        #endregion
        
        /// <summary>
        /// Initializes a new instance of <see cref="WatchLanguageResponse"/> class.
        /// </summary>
        /// <param name="localizer">Class providing localized strings.</param>
        /// <param name="dateTimeProvider">Class providing the current date.</param>
        public WatchLanguageResponse(ILocalizer localizer, IDateTimeProvider dateTimeProvider)
        {
            // This must be assigned before the dictionary is built below, because PrepareStrings
            // calls the localizer for every entry. Moving this line after that call would make
            // each lookup use a null field.
            _localizer = localizer;
            // The time is read once, before any strings are fetched, and is never updated
            // afterwards.
            Timestamp = dateTimeProvider.GetCurrent();
            // Resources is filled only here, so the timestamp and the texts both describe the
            // moment of construction.
            Resources = PrepareStrings();
        }

        #region Private methods

        /// <summary>
        /// Each entry pairs the key written into the JSON with a localizer resource name. The key
        /// strings are emitted exactly as written, so changing one changes what any reader of the
        /// JSON must match. For example, the key "charging" holds whatever GetString returns for
        /// "WatchIntegration_Charging".
        /// </summary>
        private Dictionary<string, string> PrepareStrings()
        {
            // The collection initializer calls Add for each pair, so a repeated key would throw an
            // ArgumentException during construction. The 33 keys here are all distinct.
            var textDictionary = new Dictionary<string, string>
            {
                { "appName", _localizer.GetString("WatchIntegration_AppName") },
                { "statusHiDisconnected", _localizer.GetString("WatchIntegration_StatusHiDisconnected") },
                { "statusDeviceDisconnected", _localizer.GetString("WatchIntegration_StatusDeviceDisconnected") },

                { "statusConnecting", _localizer.GetString("WatchIntegration_StatusConnecting") },

                //ProgramPickerScreen
                { "programPickerScreenName", _localizer.GetString("WatchIntegration_ProgramPickerScreenName") },
                { "programPickerProgramTitle", _localizer.GetString("WatchIntegration_ProgramPickerProgramTitle") },

                // Volume control screen
                { "volumeControlTinnitusVolumeTitle", _localizer.GetString("WatchIntegration_VolumeControlTinnitusVolumeTitle") },
                { "volumeControlStreamingVolumeTitle", _localizer.GetString("WatchIntegration_VolumeControlStreamingVolumeTitle") },
                { "volumeControlSurroundingsVolumeTitle", _localizer.GetString("WatchIntegration_VolumeControlSurroundingsVolumeTitle") },
                { "volumeControlStreamingInteruptionExplanation", 
                    _localizer.GetString("WatchIntegration_VolumeControlStreamingInterruptionExplanation") },
                { "volumeControlTinnitusInteruptionExplanation", 
                    _localizer.GetString("WatchIntegration_VolumeControlTinnitusInterruptionExplanation") },
                
                // Battery Status Screen
                { "batteryStatusScreenName", _localizer.GetString("WatchIntegration_BatteryStatusScreenName") },
                { "batteryStatusLeftIndicator", _localizer.GetString("WatchIntegration_BatteryStatusLeftIndicator") },
                { "batteryStatusRightIndicator", _localizer.GetString("WatchIntegration_BatteryStatusRightIndicator") },

                // Toolbox Screen
                { "toolboxScreenName", _localizer.GetString("WatchIntegration_ToolboxScreenName") },
                { "toolboxSoundBooosterTitle", _localizer.GetString("WatchIntegration_ToolboxSoundBoosterTitle") },
                { "toolboxRemoteMicTitle", _localizer.GetString("WatchIntegration_ToolboxRemoteMicTitle") },
                { "toolboxRemoteMicExplanation", _localizer.GetString("WatchIntegration_ToolboxRemoteMicExplanation") },

                // Complications
                { "complicationBatteryLevelDisplayName", _localizer.GetString("WatchIntegration_ComplicationBatteryLevelDisplayName") },
                {
                    "complicationBatteryLevelLeftShortIndicator",
                    _localizer.GetString("WatchIntegration_ComplicationBatteryLevelLeftShortIndicator")
                },
                {
                    "complicationBatteryLevelLeftLongIndicator",
                    _localizer.GetString("WatchIntegration_ComplicationBatteryLevelLeftLongIndicator")
                },
                {
                    "complicationBatteryLevelRightShortIndicator",
                    _localizer.GetString("WatchIntegration_ComplicationBatteryLevelRightShortIndicator")
                },
                {
                    "complicationBatteryLevelRightLongIndicator",
                    _localizer.GetString("WatchIntegration_ComplicationBatteryLevelRightLongIndicator")
                },
                {
                    "complicationBatteryLevelHeader", 
                    _localizer.GetString("WatchIntegration_ComplicationBatteryLevelHeader")
                },
                { 
                    "complicationCurrentProgramDisplayName", 
                    _localizer.GetString("WatchIntegration_ComplicationCurrentProgramDisplayName")
                },

                // Charging
                { "charging", _localizer.GetString("WatchIntegration_Charging") },
                { "charged", _localizer.GetString("WatchIntegration_Charged") },
                
                { "bothCharging", _localizer.GetString("WatchIntegration_BothCharging") },
                { "bothCharged", _localizer.GetString("WatchIntegration_BothCharged") },
                
                { "leftCharging", _localizer.GetString("WatchIntegration_LeftCharging") },
                { "leftCharged", _localizer.GetString("WatchIntegration_LeftCharged") },
                
                { "rightCharging", _localizer.GetString("WatchIntegration_RightCharging") },
                { "rightCharged", _localizer.GetString("WatchIntegration_RightCharged") },
            };
    
            // All 33 lookups run synchronously inside the constructor. GetString's return values
            // are stored unchanged, with no filtering or fallback applied here.
            return textDictionary;
        } 

        #endregion
    }
}
