using System;
using Galmeria.Phoenix.CommonUI.Core;
using Galmeria.Phoenix.CommonUI.MVVM;

namespace Galmeria.Phoenix.CommonUI.MVVM
{
    /// <summary>
    /// This property state holder implements a scalar animated property.
    /// </summary>
    /// <typeparam name="T">The type of the animated value.</typeparam>
    public class AnimatedPropertyStateHolder<T> : NotifyPropertyChanged, IAnimatedPropertyStateHolder
    {
        /// <summary>
        /// The value that will be applied to the associated property at the next animation frame.
        /// </summary>
        private T nextValue;

        /// <summary>
        /// The current value, i.e. the value that is currently assigned to the associated property.
        /// </summary>
        public T CurrentValue
        {
            get
            {
                return GetBackingValue<T>();
            }
            // Setting the value directly discards any buffered next value, so a stale frame cannot
            // overwrite it later.
            set
            {
                ResetStoredValue();
                SetBackingValue(value);

                if (CurrentValueChanged != null)
                {
                    CurrentValueChanged(this, new EventArgs<T>(value));
                }
            }
        }

        /// <summary>
        /// Indicates whether the next value has been set.
        /// </summary>
        public bool IsNextValueStored
        {
            get
            {
                return GetBackingValue<bool>();
            }

            private set
            {
                SetBackingValue<bool>(value);
            }
        }

        /// <summary>
        /// See IAnimatedPropertyStateHolder.CurrentValueChanged
        /// </summary>
        public event EventHandler<EventArgs<T>> CurrentValueChanged;

        /// <summary>
        /// The next value that will be applied to the associated property at the next animation frame.
        /// This value is a buffer whose content is then moved to the current value depending on the coalescing mode.
        /// </summary>
        public void StoreNextValue(T nextValue)
        {
            this.nextValue = nextValue;
            IsNextValueStored = true;
        }


        /// <summary>
        /// Called once per animation frame; when nothing was stored since the last advance,
        /// CurrentValue and its event stay untouched.
        /// </summary>
        public void TryAdvancingCurrentValue()
        {
            // Only update the current value if the next value was provided since the last frame.
            if (IsNextValueStored)
            {
                CurrentValue = nextValue;
                // The CurrentValue setter already clears the buffer; this repeats that clearing.
                ResetStoredValue();
            }
        }

        public object GetCurrentValueAsObject()
        {
            return CurrentValue;
        }

        /// <summary>
        /// Clearing nextValue to default drops the reference to the buffered value as well as
        /// lowering the flag.
        /// </summary>
        private void ResetStoredValue()
        {
            nextValue = default(T);
            IsNextValueStored = false;
        }
    }
}
