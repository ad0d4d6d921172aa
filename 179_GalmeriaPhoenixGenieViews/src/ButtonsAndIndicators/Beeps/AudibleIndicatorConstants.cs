/*
 * Defines the fixed beep indicator sections, each an IndicatorSection built from three strings
 * plus an ordered list of items, and exposes each as a lazily built shared instance. Every private
 * definition property builds a new section each time it is read, so the public Lazy fields are the
 * way to get one cached object per section. ShouldUseInfoIcon is a separate helper that decides
 * from a description key alone.
 */
using System;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.CommonUI.Support.Indicators;

namespace Galmeria.Phoenix.GenieViews.ButtonsAndIndicators.Beeps
{ 
    /// <summary>
    /// Only static members are declared, so callers use it through the type name and never need an
    /// instance.
    /// </summary>
    public class AudibleIndicatorConstants
    {
        #region IndicatorSection
        /// <summary>
        /// Builds a new section on every read. All seven sections here share "Beeps" as the first
        /// constructor argument and differ in the second and third.
        /// </summary>
        private static IndicatorSection GeneralIndicatorsSectionDefinition
        {
            get
            {
                var section = new IndicatorSection("Beeps", "EndUserSettings", "General");
                // The two nulls fill the third and fourth arguments so that the fifth, a
                // description key, can be given. ShouldUseInfoIcon returns true for a non-empty
                // key like this one.
                section.AddItem("StartupBeepOnOff",
                                "JingleBeep",
                                null,
                                null,
                                "String.Indicators.SpokenNotification.StartupBeepOnOff.InfoIcon.Description");
                // The three-argument form passes no description key.
                section.AddItem("ShutdownBeepOnOff", "ShutdownBeep", "power_off");
                section.AddItem("ProgramChangeBeepOnOff", "ProgramChangeBeep", "program_2");
                section.AddItem("ErrorModeBeepAvailable", "ErrorModeBeep", "service_needed");
                // Only two arguments are given; the rest are left to the overload's defaults.
                section.AddItem("FlightModeBeepAvailable", "FlightModeBeep");
                return section;
            }
        }
        private static IndicatorSection BatteryLifeSectionDefinition
        {
            get
            {
                // Uses "IndicatorGeneral" as the second argument, as the volume, accessory,
                // tinnitus and call sections also do, while the general and beep signal sections
                // use "EndUserSettings".
                var section = new IndicatorSection("Beeps", "IndicatorGeneral", "BatteryLife");
                section.AddItem("BatteryFinalWarningBeepOnOff", "BatteryLowBeep", "battery_final_warning");
                section.AddItem("BatteryPreWarningBeepOnOff", "BatteryLowPreWarningBeep", "battery_pre_warning");
                // The second argument is null here and for the next two items, so these three
                // items carry only their first and third values.
                section.AddItem("BatteryWarning30PercentOnOff", null, "battery_30_percent");
                section.AddItem("BatteryWarning20PercentOnOff", null, "battery_20_percent");
                // Combines a null second argument with a description key as the fifth argument.
                section.AddItem("BatteryStartupPackageOnOff", null, "battery_not_fully_charged",
                                null, "String.Indicators.SpokenNotification.BatteryStartup.InfoIcon.Description");
                return section;
            }
        }
        private static IndicatorSection VolumeControlSectionDefinition
        {
            get
            {
                var section = new IndicatorSection("Beeps", "IndicatorGeneral", "VolumeControls");
                section.AddItem("PreferredVolumeControlOnOff", "PreferredVolumeBeep");
                section.AddItem("VolumeControlLimitOnOff", "MinMaxVolumeBeep");
                section.AddItem("VolumeControlClickOnOff", "ClicksBeep");
                section.AddItem("MuteToneOnOff", "MuteBeep");
                return section;
            }
        }
        private static IndicatorSection AudioClipSectionDefinition
        {
            get
            {
                var section = new IndicatorSection("Beeps", "IndicatorGeneral", "Accessories");
                section.AddItem("AudioClipMobileBeepOnOff", "MobileBeep");
                section.AddItem("AudioClipLandlineBeepOnOff", "LandlineBeep");
                // This is the only item in this section with a description key, and its key is not
                // under String.Indicators.
                section.AddItem("AudioClipVoIPBeepOnOff", "VoIPBeep", null, null, "String.AudioClipRingtones.VoIP.Description");
                return section;
            }
        }
        private static IndicatorSection TinnitusVolumeControlSectionDefinition
        {
            get
            {
                // Repeats the volume section's first three items under tinnitus names and has no
                // mute item.
                var section = new IndicatorSection("Beeps", "IndicatorGeneral", "TinnitusVolumeControls");
                section.AddItem("TinnitusPreferredVolumeControlOnOff", "TinnitusPreferredVolumeBeep");
                section.AddItem("TinnitusVolumeControlLimitOnOff", "TinnitusMinMaxVolumeBeep");
                section.AddItem("TinnitusVolumeControlClickOnOff", "TinnitusClicksBeep");
                return section;
            }
        }
        private static IndicatorSection CallControlSectionDefinition
        {
            get
            {
                var section = new IndicatorSection("Beeps", "IndicatorGeneral", "CallControlOnOff");
                section.AddItem("AnswerCallBeepOnOff", "AnswerCallBeep");
                section.AddItem("DeclineEndCallBeepOnOff", "RejectOrEndCallBeep");
                return section;
            }
        }
        private static IndicatorSection BeepSignalIndicatorsSectionDefinition
        {
            get
            {
                var section = new IndicatorSection("Beeps", "EndUserSettings", "BeepSignal");
                // Uses the IndicatorId overload with only TrimmerName set, instead of the string
                // overloads the other sections use.
                section.AddItem(new IndicatorId { TrimmerName = "IndicatorFrequency" });
                section.AddItem(new IndicatorId { TrimmerName = "IndicatorLevel" });
                return section;
            }
        }

        /// <summary>
        /// Lazy runs the definition getter once, on the first read of Value, and keeps that
        /// section. With the default thread-safety mode, concurrent first reads still build only
        /// one section. Reading the getter directly would return a new, separate section each time.
        /// </summary>
        public static readonly Lazy<IndicatorSection> GeneralIndicatorsSection = new Lazy<IndicatorSection>(() => GeneralIndicatorsSectionDefinition);
        public static readonly Lazy<IndicatorSection> BatteryLifeSection = new Lazy<IndicatorSection>(() => BatteryLifeSectionDefinition);
        public static readonly Lazy<IndicatorSection> VolumeControlSection = new Lazy<IndicatorSection>(() => VolumeControlSectionDefinition);
        public static readonly Lazy<IndicatorSection> AudioClipSection = new Lazy<IndicatorSection>(() => AudioClipSectionDefinition);
        public static readonly Lazy<IndicatorSection> TinnitusVolumeControlSection = new Lazy<IndicatorSection>(() => TinnitusVolumeControlSectionDefinition);
        public static readonly Lazy<IndicatorSection> CallControlSection = new Lazy<IndicatorSection>(() => CallControlSectionDefinition);
        public static readonly Lazy<IndicatorSection> BeepSignalIndicatorsSection = new Lazy<IndicatorSection>(() => BeepSignalIndicatorsSectionDefinition);
        #endregion

        /// <summary>
        /// Returns true for any non-empty key, including one made only of whitespace, and false for
        /// both null and "".
        /// </summary>
        public static bool ShouldUseInfoIcon(string descriptionKey)
        {
            return !string.IsNullOrEmpty(descriptionKey);
        }
    }    
}
