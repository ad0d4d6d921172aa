/*
 * Holds one immutable battery reading. The constructor takes six values and stores each one in a
 * public readonly field, so a reading cannot change after it is created and each update needs a
 * new instance.
 */
namespace Galmeria.Phoenix.BusinessLogic.Utility
{
    public class FastChangingBatteryInfo
    {
        /// <summary>
        /// Orders 10 to 60 follow the constructor's parameter order, with gaps of ten between
        /// members.
        /// </summary>
        [System.Runtime.Serialization.DataMember(Order = 10)]
        public readonly int Level;

        [System.Runtime.Serialization.DataMember(Order = 20)]
        public readonly int RemainingCharge;

        [System.Runtime.Serialization.DataMember(Order = 30)]
        public readonly int FastAverageCurrentDraw;

        [System.Runtime.Serialization.DataMember(Order = 40)]
        public readonly bool IsBatteryLow;

        [System.Runtime.Serialization.DataMember(Order = 50)]
        public readonly bool IsDischarging;

        [System.Runtime.Serialization.DataMember(Order = 60)]
        public readonly bool IsChargingDone;

        /// <summary>
        /// No argument is checked; each value is stored exactly as given.
        /// </summary>
        public FastChangingBatteryInfo(
            int level,
            int remainingCharge,
            int fastAverageCurrentDraw,
            bool isBatteryLow,
            bool isDischarging,
            bool isChargingDone)
        {
            Level = level;
            RemainingCharge = remainingCharge;
            FastAverageCurrentDraw = fastAverageCurrentDraw;
            IsBatteryLow = isBatteryLow;
            IsDischarging = isDischarging;
            IsChargingDone = isChargingDone;
        }
    }
}
