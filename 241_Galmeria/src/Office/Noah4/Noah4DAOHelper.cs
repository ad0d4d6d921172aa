/*
 * Maps sides to the numeric action type codes used for Noah 4 actions, converts REM measurement
 * points into a spectrum in dB, and wraps compression of private action data. CodeToSide reverses
 * the selection, fitting and REM codes. ConvertToDataItemId maps the selection, fitting, client
 * profile, in-situ RECD and remote control codes.
 */
using System;
using Galmeria.Office.DataProvider;
using System.Collections.Generic;
// using Galmeria.Phoenix.BusinessLogic.Office.DataAccessor.Noah4DataAccessor;
using Galmeria.Phoenix.ModuleApi;

namespace Galmeria.Office.Noah4
{
    public static class Noah4DAOHelper
    {
        public static short SelectionActionType(StrictSide side)
        {
            // Left gives 129 and every other side gives 130; the fitting and REM methods follow
            // the same left-versus-other pattern.
            return side == StrictSide.Left ? (short)129 : (short)130;
        }

        public static short AudiogramActionType()
        {
            return 1;
        }

        public static short FittingActionType(StrictSide side)
        {
            return side == StrictSide.Left ? (short)131 : (short)132;
        }

        public static short ClientProfileActionType()
        {
            return 126;
        }

        public static short RemoteControlActionType()
        {
            return 133;
        }

        public static short InstrumentLoggingActionType()
        {
            return 137;
        }

        public static short InSituRecdActionType()
        {
            return 125;
        }

        public static short REMActionType(StrictSide side)
        {
            return side == StrictSide.Left ? (short)3 : (short)4;
        }


        public static StrictSide CodeToSide(int value)
        {
            switch (value)
            {
                case 3:
                case 129:
                case 131:
                    return StrictSide.Left;
                case 4:
                case 130:
                case 132:
                    return StrictSide.Right;
                default:
                    // Any code outside the six side-specific ones, such as the audiogram code 1,
                    // has no side and yields null.
                    return null;
            }
        }

        public static DataItemId? ConvertToDataItemId(short item)
        {
            if (item == 131 || item == 132)
                return DataItemId.FittingData;
            if (item == 129 || item == 130)
                return DataItemId.SelectionData;
            if (item == 126)
                return DataItemId.ClientProfile;
            if (item == 125)
                return DataItemId.InSituRECDMeasurement;
            if (item == 133)
                return DataItemId.RemoteControl;
            // Audiogram, REM and instrument logging codes are not mapped and fall through to null.
            return null;
        }

        internal static ISpectrum ConvertRemMeasurementData(IEnumerable<MeasurementPoint> measurementPoints)
        {
            // A value equal to any of these three is treated as absent.
            bool isValid(double value)
            {
                return value != 32767d && value != -32767d && value != -32766d;
            }

            var dataList = new SortedDictionary<double, double>();
            foreach (var point in measurementPoints)
            {
                // A point without a usable output is dropped, while an unusable input only leaves
                // the output unadjusted. For example, output 650 and input 300 give 350, which
                // ConvertTodB turns into 35.
                if (!isValid(point.Output))
                {
                    continue;
                }

                var output = point.Output;
                if (isValid(point.Input))
                {
                    output -= point.Input;
                }
                // Frequencies are the keys, so two points with the same frequency make Add throw.
                // The sorted dictionary also orders the spectrum by rising frequency.
                dataList.Add(point.Freq, ConvertTodB(output));
            }

            ISpectrum data = new Spectrum();

            foreach (var kv in dataList)
            {
                // At most 169 points are inserted, and these are the lowest frequencies.
                if (data.Count >= 169)
                {
                    break;
                }

                data.Insert(kv.Key, kv.Value);
            }
            return data;
        }

        /// <summary>
        /// Compare doubles
        /// </summary>
        /// <param name="value1"> first value to compare.</param>
        /// <param name="value2"> second value to compare.</param>
        /// <returns>Return if the doubles are equal.</returns>
        private static bool IsEqualDoubles(double value1, double value2)
        {
            return Math.Abs(value1 - value2) < 0.00000000001;
        }

        private static double ConvertTodB(double value)
        {
            // Scales by a tenth before rounding, so 655 becomes 65.5 and then 66.
            return Round(value * 0.1);
        }

        private static double Round(double f)
        {
            const int forbiddenValueInt = int.MaxValue;
            const double forbiddenValueDouble = double.MaxValue;

            // Values at int.MaxValue or double.MaxValue are returned without rounding.
            if (IsEqualDoubles(f, forbiddenValueInt) || IsEqualDoubles(f, forbiddenValueDouble))
            {
                return f;
            }

            double sign = f < 0 ? -1 : 1;


            f = Math.Abs(f);
            // Rounds half away from zero on the magnitude: 65.5 gives Floor(66.0000001) = 66, and
            // -65.5 gives -66.
            var i = Math.Floor(f + 0.5000001);
            var result = sign * i;

            return result;
        }


        public static string Decompress(byte[] privateData)
        {
            return DataAdapter.Decompress(privateData);
        }

        public static string Decompress(IAction action)
        {
            var data = action.GetPrivateData();

            // Blocks on the private data result and returns null when there is none.
            return data.Result != null ? Decompress(data.Result) : null;
        }

        public static byte[] Compress(string value)
        {
            // A null value is compressed as the empty string.
            if (value == null)
            {
                value = string.Empty;
            }

            // The compressed result comes back as a string, and Helper.ParseHex turns it into the
            // returned bytes.
            return Helper.ParseHex(DataAdapter.Compress(value, CompressionVersion.V300));
        }
    }
}
