/*
 * Holds the state for one side's serial number entry. Any change to Value or IsAvailable
 * recomputes the validation flags: HasErrors flags only a blank value, while IsValid also accepts
 * a blank value when the side is unavailable.
 */
using Galmeria.Phoenix.CommonUI.Core;

namespace Galmeria.Phoenix.CommonUI.Support.Batteries
{
    public class BatterySerialNumberSideData : NotifyPropertyChanged
    {
        public StrictSide Side
        {
            get { return this.GetBackingValue<StrictSide>(); }
            set { this.SetBackingValue(value); }
        }

        public bool IsAvailable
        {
            get { return this.GetBackingValue<bool>(); }
            set
            {
                this.SetBackingValue(value);
                this.ValidateValue();
            }
        }

        public string Value
        {
            get { return this.GetBackingValue<string>(); }
            set
            {
                this.SetBackingValue(value);
                this.ValidateValue();
            }
        }

        public bool IsValid
        {
            get { return this.GetBackingValue<bool>(); }
            set { this.SetBackingValue(value); }
        }

        public bool HasErrors
        {
            get { return this.GetBackingValue<bool>(); }
            set { this.SetBackingValue(value); }
        }
        
        /// <summary>
        /// Example: a value of only spaces on an unavailable side gives HasErrors true but IsValid
        /// true, so it does not block saving. The same value on an available side gives IsValid
        /// false.
        /// </summary>
        private void ValidateValue()
        {
            this.HasErrors = string.IsNullOrWhiteSpace(this.Value);
            this.IsValid = !string.IsNullOrWhiteSpace(this.Value) || !this.IsAvailable;
        }
    }
}
