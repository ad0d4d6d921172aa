using Galmeria.Phoenix.CommonUI.Core;

namespace Galmeria.Phoenix.CommonUI
{
    /// <summary>
    /// Battery state for one side, bound to the UI. Each setter raises a change notification
    /// through the backing store.
    /// </summary>
    public class BatterySideData : NotifyPropertyChanged
    {
        /// <summary>
        /// The level at or below which the battery counts as low. Example: a level of 10 is low and
        /// 11 is not.
        /// </summary>
        public const int LowLevelThreshold = 10;

        public StrictSide Side
        {
            get => GetBackingValue<StrictSide>();
            set => SetBackingValue(value);
        }

        public bool InstrumentConnected
        {
            get => GetBackingValue<bool>();
            set => SetBackingValue(value);
        }

        public bool InstrumentSelected
        {
            get => GetBackingValue<bool>();
            set => SetBackingValue(value);
        }

        public bool IsInSimulationMode
        {
            get => GetBackingValue<bool>();
            set => SetBackingValue(value);
        }

        /// <summary>
        /// Is instrument battery rechargeable(aka not disposable) or not
        /// </summary>
        public bool IsRechargeable
        {
            get => GetBackingValue<bool>();
            set => SetBackingValue(value);
        }
        /// <summary>
        /// Is battery replaceable by the user or not
        /// </summary>
        public bool HasReplaceableBattery
        {
            get => GetBackingValue<bool>();
            set => SetBackingValue(value);
        }

        // Level of the instrument battery which is feeded during communication updates
        public int BatteryLevel
        {
            get => GetBackingValue<int>();
            set 
            {
                // IsBatteryLow is set before the level is stored, so a listener to BatteryLevel
                // already sees the matching low flag. It is kept in step only through this setter.
                IsBatteryLow = value <= LowLevelThreshold;
                SetBackingValue(value); 
            }
        }

        // Feeds a flag indicating whether the battery is low or not.
        public bool IsBatteryLow
        {
            get => GetBackingValue<bool>();
            // Private setter: the value is derived from BatteryLevel.
            private set => SetBackingValue(value);
        }

        // Feeds a flag indicating whether the battery level is too low (red battery icon case) for the fitting or not. Value can be one of null, true, false depending on the fitting context
        public bool? IsBatteryLevelTooLowForFitting
        {
            get => GetBackingValue<bool?>();
            set => SetBackingValue(value);
        }

        // Text of battery level tooltip
        public string BatteryLevelTooltip
        {
            get => GetBackingValue<string>();
            set => SetBackingValue(value);
        }

        // Battery level description for the client area
        public string BatteryLevelDesc
        {
            get => GetBackingValue<string>();
            set => SetBackingValue(value);
        }

        // Text of battery warning tooltip
        public string BatteryConditionTooltip
        {
            get => GetBackingValue<string>();
            set => SetBackingValue(value);
        }

        public string BatteryConditionDesc
        {
            get => GetBackingValue<string>();
            set => SetBackingValue(value);
        }

        public int BatteryLifespan
        {
            get => GetBackingValue<int>();
            set => SetBackingValue(value);
        }

        public int BatteryLifespanThreshold
        {
            get => GetBackingValue<int>();
            set => SetBackingValue(value);
        }

        public bool IsBatteryReplacementSuggested
        {
            get => GetBackingValue<bool>();
            set => SetBackingValue(value);
        }

        public bool BatteryChanged
        {
            get => GetBackingValue<bool>();
            set => SetBackingValue(value);
        }

        public UICommand ChangeBatteryCommand
        {
            get => GetBackingValue<UICommand>();
            set => SetBackingValue(value);
        }

        public bool IsBatteryLevelSupportedDuringDetection
        {
            get => GetBackingValue<bool>();
            set => SetBackingValue(value);
        }
        /// <summary>
        /// Type of Rechargeable battery
        /// </summary>
        public UIDataItem BatteryTypeData
        {
            get => GetBackingValue<UIDataItem>();
            set => SetBackingValue(value);
        }

        public bool? IsBatteryCharging
        {
            // Passes the property name explicitly, while the other properties leave it to the
            // caller-name default.
            get => GetBackingValue<bool?>("IsBatteryCharging");
            set => SetBackingValue(value);
        }

        public bool? IsBatteryFullyCharged
        {
            get => GetBackingValue<bool?>("IsBatteryFullyCharged");
            set => SetBackingValue(value);
        }

        public bool IsFittingInTheChargerSupported
        {
            get => GetBackingValue<bool>("IsFittingInTheChargerSupported");
            set => SetBackingValue(value);
        }
    }
}
