/*
 * View model state for the probe placement guide of one ear. UpdateValue takes a raw distance
 * reading and a placement flag and turns them into CurrentPosition on a 0 to 24 scale.
 * KeepToRestore, RestoreIfPossible and ClearRestore save one reading and replay it later through
 * UpdateValue.
 */
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.CommonUI.Support.AutoFit
{
    public class ProbeGuideMeasurementData : PhoenixViewModelBase
    {
        /// <summary>
        /// Upper limit of the scale; both the clamp and the position measured from this end use it.
        /// </summary>
        public double MaxDistance => 24;

        /// <summary>
        /// Empty when Value is null; RestoreIfPossible checks only Value.
        /// </summary>
        private (double? Value, bool IsPlacementCorrect) valueToRestore = (null, false);

        public double TresholdDistance
        {
            get { return GetBackingValue<double>();}
            set { SetBackingValue(value);}
        }

        public double? RealValue
        {
            get { return GetBackingValue<double?>();}
            set { SetBackingValue(value);}
        }

        public double? CurrentPosition
        {
            get { return GetBackingValue<double?>(); }
            // Private setter, because the position must be derived from RealValue and
            // IsPlacementCorrect by UpdateValue.
            private set { SetBackingValue(value);}
        }

        public bool IsPlacementCorrect
        {
            get { return GetBackingValue<bool>(); }
            set { SetBackingValue(value); }
        }

        public bool IsBeingMeasured
        {
            get { return GetBackingValue<bool>(); }
            set { SetBackingValue(value); }
        }

        public bool CanBeMeasured
        {
            get { return GetBackingValue<bool>(); }
            set { SetBackingValue(value); }
        }

        public bool IsLagDetected
        {
            get { return GetBackingValue<bool>(); }
            set { SetBackingValue(value); }
        }

        public bool IsSimulated
        {
            get { return GetBackingValue<bool>(); }
            set { SetBackingValue(value); }
        }

        public bool AnyMeasurementTaken
        {
            get { return GetBackingValue<bool>(); }
            set { SetBackingValue(value); }
        }

        public StrictSide Side
        {
            get { return GetBackingValue<StrictSide>(); }
            set { SetBackingValue(value); }
        }

        public ProbeGuideMeasurementData(IViewModelSupport viewModelSupport)
            :base(viewModelSupport)
        {
        }

        private double? RecalculatePosition(double? realValue)
        {
            if (!realValue.HasValue)
            {
                return default(double?);
            }
            if (realValue > MaxDistance)
            {
                realValue = MaxDistance;
            }

            // Position counts from the far end. Example: 10 gives 14, and 30 is clamped to 24 and
            // gives 0.
            return MaxDistance - realValue;
        }

        public void UpdateValue(double? realValue, bool isPlacementCorrect)
        {
            this.RealValue = realValue;
            this.IsPlacementCorrect = isPlacementCorrect;
            // A correct placement pins the marker at MaxDistance whatever the reading; otherwise
            // null stays null.
            this.CurrentPosition = this.IsPlacementCorrect ? MaxDistance : this.RecalculatePosition(this.RealValue);
        }
        public void KeepToRestore()
        {
            // A missing reading never overwrites a value already saved.
            if (!this.RealValue.HasValue) return;

            this.valueToRestore = (this.RealValue, this.IsPlacementCorrect);
        }

        public void RestoreIfPossible()
        {
            if (!this.valueToRestore.Value.HasValue) return;

            var (value, placement) = this.valueToRestore;
            // Replaying through UpdateValue recomputes CurrentPosition as well as restoring the
            // two inputs.
            this.UpdateValue(value, placement);
            // Clearing afterwards means each saved value can be restored only once.
            this.ClearRestore();
        }

        public void ClearRestore()
        {
            valueToRestore = (null, false);
        }
    }
}
