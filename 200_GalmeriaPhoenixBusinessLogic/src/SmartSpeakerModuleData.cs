/*
 * Describes a smart speaker module on one side: its fitting level, wire length, state and serial
 * number. Three null-aware static comparisons decide whether two descriptions agree.
 * SimulationDataEqual tolerates unknown values, while ConflictDataEqual and IsNewSelectionRequired
 * look only at side and fitting level.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;

using Galmeria.Phoenix.DataDictionary;

namespace Galmeria.Phoenix.BusinessLogic
{
    [DataContract]
    [DataDictionary(Type = "Data", DataSensitivity = Sensitivity.NotSensitive, Service = "Godzilla")]
    public sealed class SmartSpeakerModuleData
    {
        [DataMember(Order = 10)]
        [DataDictionary(ValidFrom = "24.1")]
        public StrictSide PhysicalSide { get; set; }

        [DataMember(Order = 20)]
        [DataDictionary(ValidFrom = "24.1")]
        public string FittingLevel { get; set; }

        /// <summary>
        /// NotAvailable and Simulation are the defaults, and they are also the values
        /// SimulationDataEqual treats as unknown, so a fresh instance matches anything on those two
        /// members.
        /// </summary>
        [DataMember(Order = 30)]
        [DataDictionary(ValidFrom = "24.1")]
        public WireLength WireLength { get; set; } = WireLength.NotAvailable;

        [DataMember(Order = 40)]
        [DataDictionary(ValidFrom = "24.1")]
        public SmartSpeakerState State { get; set; } = SmartSpeakerState.Simulation;

        /// <summary>
        /// This is the only member marked Sensitive.
        /// </summary>
        [DataMember(Order = 50)]
        [DataDictionary(ValidFrom = "24.1",
            Comment = "Smart Speaker Module's Serialnumber should be deleted from instrumentkey before sending",
            DataSensitivity = Sensitivity.Sensitive)]
        public string SerialNumber { get; set; }

        public SmartSpeakerModuleData Clone()
        {
            return new SmartSpeakerModuleData
            {
                PhysicalSide = PhysicalSide,
                FittingLevel = FittingLevel,
                WireLength = WireLength,
                State = State,
                SerialNumber = SerialNumber,
            };
        }

        public static bool SimulationDataEqual(SmartSpeakerModuleData first, SmartSpeakerModuleData second)
        {
            if (first == null && second == null)
            {
                return true;
            }

            if (first == null || second == null)
            {
                return false;
            }

            // Both null counts as equal and just one null as unequal. Otherwise the sides must
            // match exactly. Each other member matches when either instance holds its unknown
            // value (empty text, NotAvailable or Simulation) or when both are equal. Example:
            // FittingLevel "" against "X" passes, but "X" against "Y" fails.
            if (first.PhysicalSide == second.PhysicalSide
                && (String.IsNullOrEmpty(first.FittingLevel) || String.IsNullOrEmpty(second.FittingLevel) || first.FittingLevel == second.FittingLevel)
                && (first.WireLength == WireLength.NotAvailable || second.WireLength == WireLength.NotAvailable || first.WireLength == second.WireLength)
                && (first.State == SmartSpeakerState.Simulation || second.State == SmartSpeakerState.Simulation || first.State == second.State)
                && (String.IsNullOrEmpty(first.SerialNumber) || String.IsNullOrEmpty(second.SerialNumber) || first.SerialNumber == second.SerialNumber))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Both null is equal and one null is unequal. Otherwise only PhysicalSide and FittingLevel
        /// are compared, exactly, so an empty level differs from a null one here.
        /// </summary>
        public static bool ConflictDataEqual(SmartSpeakerModuleData first, SmartSpeakerModuleData second)
        {
            if (first == null && second == null)
            {
                return true;
            }

            if (first == null || second == null)
            {
                return false;
            }

            return first.PhysicalSide == second.PhysicalSide
                    && first.FittingLevel == second.FittingLevel;
        }

        /// <summary>
        /// Gives the exact negation of ConflictDataEqual: both null needs no new selection, one
        /// null does, and otherwise a differing fitting level or side does.
        /// </summary>
        public static bool IsNewSelectionRequired(SmartSpeakerModuleData first, SmartSpeakerModuleData second)
        {
            if (first == null && second == null)
            {
                return false;
            }

            if(first == null || second == null)
            {
                return true;
            }

            return first.FittingLevel != second.FittingLevel
                || !(first.PhysicalSide == second.PhysicalSide);
        }
        public override int GetHashCode()
        {
            // A null or empty FittingLevel hashes as 0. That value is multiplied by 397 and XORed
            // with the tuple hash of State and PhysicalSide; WireLength and SerialNumber are left
            // out.
            return (string.IsNullOrEmpty(FittingLevel) ? 0 : FittingLevel.GetHashCode()) * 397 ^ (State, PhysicalSide).GetHashCode();
        }
    }
}
