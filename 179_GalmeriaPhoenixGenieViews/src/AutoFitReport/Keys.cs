/*
 * Holds the resource keys of the AutoFit report and the client report as string constants, with
 * one nested static class per key segment. A view model names a key by its path, so a mistyped
 * path fails to compile instead of finding no string. The classes are internal, so every reader is
 * in this assembly, and each const is copied into the code that reads it.
 */
namespace Galmeria.Phoenix.GenieViews.AutoFitReport
{
    // The resource keys the AutoFit report view models read (a generated key class): each key is its class path
    // (Keys.String.AutoFitReport.RemSettings is "String.AutoFitReport.RemSettings").
    internal static class Keys
    {
        /// <summary>
        /// Inside Keys this class hides System.String, so code added here must name that type by
        /// the string keyword or by global::System.String.
        /// </summary>
        internal static class String
        {
            /// <summary>
            /// The key of empty text sits directly under String, one level above the report keys.
            /// </summary>
            internal const string Empty = "String.Empty";
            internal static class AutoFitReport
            {
                internal const string RemSettings = "String.AutoFitReport.RemSettings";
                internal static class Measurement
                {
                    /// <summary>
                    /// Aided and Unaided are sibling keys for the two kinds of measurement the
                    /// report shows.
                    /// </summary>
                    internal const string Aided = "String.AutoFitReport.Measurement.Aided";
                    internal const string Unaided = "String.AutoFitReport.Measurement.Unaided";
                    internal static class Date
                    {
                        internal const string Label = "String.AutoFitReport.Measurement.Date.Label";
                    }
                    internal static class Signal
                    {
                        internal const string Label = "String.AutoFitReport.Measurement.Signal.Label";
                    }
                    /// <summary>
                    /// Named System, this class hides the System namespace for any code placed
                    /// inside Measurement; a reference to it there would need global::System.
                    /// </summary>
                    internal static class System
                    {
                        internal const string Label = "String.AutoFitReport.Measurement.System.Label";
                    }
                    internal static class TargetSource
                    {
                        internal const string Label = "String.AutoFitReport.Measurement.TargetSource.Label";
                    }
                }
            }
            internal static class ClientReport
            {
                internal static class ClientInformation
                {
                    /// <summary>
                    /// A section's Header sits beside the classes of its fields, so the header and
                    /// its field labels share the ClientInformation prefix.
                    /// </summary>
                    internal const string Header = "String.ClientReport.ClientInformation.Header";
                    internal static class Age
                    {
                        internal const string Label = "String.ClientReport.ClientInformation.Age.Label";
                    }
                    internal static class Birthday
                    {
                        internal const string Label = "String.ClientReport.ClientInformation.Birthday.Label";
                    }
                    internal static class ClientName
                    {
                        internal const string Label = "String.ClientReport.ClientInformation.ClientName.Label";
                    }
                    internal static class ClientNumber
                    {
                        internal const string Label = "String.ClientReport.ClientInformation.ClientNumber.Label";
                    }
                    internal static class HearingCareProfessional
                    {
                        internal const string Label = "String.ClientReport.ClientInformation.HearingCareProfessional.Label";
                    }
                    internal static class SessionDate
                    {
                        internal const string Label = "String.ClientReport.ClientInformation.SessionDate.Label";
                    }
                }
                internal static class InstrumentData
                {
                    internal static class Acoustics
                    {
                        internal const string Header = "String.ClientReport.InstrumentData.Acoustics.Header";
                    }
                    internal static class SmartSpeakerModule
                    {
                        /// <summary>
                        /// This WireLength holds the label, while
                        /// Common.SmartSpeakerModule.WireLength holds the text shown when there is
                        /// no wire length. The two paths differ only in their first segments, so
                        /// pick the key by its full path.
                        /// </summary>
                        internal static class WireLength
                        {
                            internal const string Label = "String.ClientReport.InstrumentData.SmartSpeakerModule.WireLength.Label";
                        }
                    }
                }
            }
            internal static class Common
            {
                internal static class SmartSpeakerModule
                {
                    internal static class WireLength
                    {
                        /// <summary>
                        /// NotPresent is the text for an instrument without a smart speaker
                        /// module's wire length.
                        /// </summary>
                        internal const string NotPresent = "String.Common.SmartSpeakerModule.WireLength.NotPresent";
                    }
                }
            }
        }
    }
}
