using System;
using System.IO;
using System.Runtime.Serialization;

namespace Galmeria.Phoenix.BusinessLogic.TransformationEngine
{
    /// <summary>
    /// Represents the source for <see cref="AudibleContrastThresholdData"/> in the BusinessLogic context that has been 
    /// deserialized from binary data.
    /// </summary>
    [DataContract]
    [Serializable]
    public class BusinessLogicDataAudibleContrastThreshold
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="BusinessLogicDataAudibleContrastThreshold"/> class.
        /// </summary>
        public BusinessLogicDataAudibleContrastThreshold() {}

        /// <summary>
        /// Initializes a new instance of the <see cref="BusinessLogicDataAudibleContrastThreshold"/> class with the supplied values.
        /// </summary>
        /// <param name="actValueAsDouble">Act value to initialize the instance with.</param>
        /// <param name="actModificationDateTime">ModificationDate to initialize the instance with.</param>
        public BusinessLogicDataAudibleContrastThreshold(double? actValueAsDouble, DateTime actModificationDateTime)
        {
            // Stored in tenths and clamped to the short range, e.g. 12.37 becomes 123.
            this.AudibleContrastThresholdValue = ActValueAsDoubleToShort(actValueAsDouble);
            this.ModificationDate = DateTimeToUShort(actModificationDateTime);
        }

        /// <summary>
        /// Value of the 'Audible contrast threshold'.
        /// </summary>
        [DataMember(Order = 10)]
        public short? AudibleContrastThresholdValue
        {
            get;
            set;
        }

        /// <summary>
        /// Date of the value of the audible contrast threshold.
        /// </summary>
        [DataMember(Order = 20)]
        public ushort ModificationDate
        {
            get;
            set;
        }

        /// <summary>
        /// Reads the flag telling whether a value follows. If not, adds an instance without value,
        /// else reads the value and its date from the reader and adds the extracted structure
        /// to the <see cref="BusinessLogicData"/>.
        /// </summary>
        /// <param name="reader">Reader to use.</param>
        /// <param name="blockIndex">Current block index.</param>
        /// <param name="blockVersion">Current block version.</param>
        /// <param name="data">Data to update.</param>
        /// <exception cref="ArgumentNullException"><paramref name="reader"/> or <paramref name="data"/> is <see langword="null"/>.</exception>
        public static void Read(BinaryReader reader, int blockIndex, byte blockVersion, BusinessLogicData data)
        {
            // Any block other than index 6 is skipped before the arguments are checked.
            if (blockIndex != 6)
            {
                return;
            }

            if (reader == null)
            {
                throw new ArgumentNullException(nameof(reader));
            }

            if (data == null)
            {
                throw new ArgumentNullException(nameof(data));
            }

            // The layout is one flag byte, then, only when it is true, a short value and a ushort
            // day count.
            bool actValueIsNull = !reader.ReadBoolean();
            short? actValue = actValueIsNull ? null : reader.ReadInt16();
            // An absent value gives date 0, which maps back to MinimumActDateTime.
            ushort dateValue = actValueIsNull ? (ushort)0 : reader.ReadUInt16();

            data.AudibleContrastThreshold = new BusinessLogicDataAudibleContrastThreshold()
            {
                AudibleContrastThresholdValue = actValue,
                ModificationDate = dateValue,
            };

        }

        /// <summary>
        /// Convert <see cref="BusinessLogicDataAudibleContrastThreshold"/> into an equivalent <see cref="AudibleContrastThresholdData"/>.
        /// </summary>
        /// <returns>Equivalent <see cref="AudibleContrastThresholdData"/> to this <see cref="BusinessLogicDataAudibleContrastThreshold"/>.</returns>
        public AudibleContrastThresholdData ToActData()
        {
            var data = new AudibleContrastThresholdData()
            {
                ActValue = ActValueAsShortToDouble(this.AudibleContrastThresholdValue),
                ModificationDate = UShortToDateTime(this.ModificationDate),
            };

            return data;
        }

        /// <summary>
        /// Gets the highest block number for which this structure contributes data.
        /// This means when any other data member requires blocks, this number must be reflected in the
        /// total number of blocks.
        /// </summary>
        public static int HighestBlockNumber
        {
            get { return 7; }
        }

        /// <summary>
        /// Converts a <see cref="DateTime"/> into a two byte integer, representing
        /// the difference between the MinimumActDateTime and this instance, in days.
        /// MinimumActDateTime must be also set in ACT.
        /// </summary>
        /// <param name="dateTime"><see cref="DateTime"/> to convert into an integer.</param>
        /// <returns>The integer represting the date.</returns>
        private static ushort DateTimeToUShort(DateTime dateTime)
        {
            // Dates before the minimum are clamped to 0, and the time of day is dropped. The cast
            // wraps above 65535 days.
            TimeSpan difference = TimeSpan.FromTicks(Math.Max(dateTime.Date.Ticks - MinimumActDateTime.Ticks, 0));
            return (ushort)difference.TotalDays;
        }

        /// <summary>
        /// Converts a two byte integer into a date, by taking the minimum ACT date and adding the integer value to it.
        /// </summary>
        /// <param name="value">An integer to convert into a <see cref="DateTime"/>.</param>
        /// <returns>The <see cref="DateTime"/> represented by the integer.</returns>
        private static DateTime UShortToDateTime(ushort value)
        {
            return MinimumActDateTime.AddDays((double)value);
        }

        /// <summary>
        /// Converted the value as stored internally to an act-value. 
        /// </summary>
        /// <param name="val">Internal value to convert.</param>
        /// <returns>Converted version of <paramref name="val"/>.</returns>
        private static double? ActValueAsShortToDouble(short? val)
        {
            if (!val.HasValue)
            {
                return null;
            }

            // Tenths back to a value, e.g. 123 gives 12.3.
            return Math.Round(val.Value / 10d, 1);
        }

        /// <summary>
        /// Converts the supplied in act-value into an internal value.
        /// </summary>
        /// <param name="val">Act-value to convert.</param>
        /// <returns>Internal version of <paramref name="val"/>.</returns>
        private static short? ActValueAsDoubleToShort(double? val)
        {
            if (!val.HasValue)
            {
                return null;
            }

            // Truncation cuts toward zero, e.g. -1.29 becomes -12.
            val = Math.Truncate(val.Value * 10);

            short converted = 0;

            // Clamped to the short range before the cast so a large value cannot wrap.
            if (val < minAcceptedIntActValue)
            {
                converted = minAcceptedIntActValue;
            }
            else if (val > maxAcceptedIntActValue)
            {
                converted = maxAcceptedIntActValue;
            }
            else
            {
                converted = (short)val.Value;
            }

            return converted;
        }

        /// <summary>
        /// Minimum date value that can be acquired from the instrument.
        /// </summary>
        public static readonly DateTime MinimumActDateTime = new DateTime(2022, 1, 1);

        /// <summary>
        /// Minimum integer value that can be acquired from act, times 10, because New measure expects one decimal, X.X. <see cref="ActValueAsDoubleToShort"/>.
        /// </summary>
        private static short minAcceptedIntActValue = Int16.MinValue;

        /// <summary>
        /// Maximum integer value that can be acquired from act, times 10, because New measure expects one decimal, X.X. <see cref="ActValueAsDoubleToShort"/>.
        /// </summary>
        private static short maxAcceptedIntActValue = Int16.MaxValue;
    }
}
