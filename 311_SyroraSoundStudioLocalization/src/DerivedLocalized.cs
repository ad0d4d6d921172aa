/*
 * Derives a localized value from one or two ILocalized sources through a transform function and
 * caches the result. A PropertyChanged from either source marks the cache stale and re-raises
 * PropertyChanged for Value. Value then recomputes lazily on the next read, and only if a source
 * value differs from the one last used or nothing is cached yet. The one-input form pairs its
 * source with a constant null second source that the transform ignores.
 */
using System;
using System.ComponentModel;
using Weakly;

namespace Syrora.SoundStudio.Localization
{
    public class DerivedLocalized<TIn, TOut>
        : DerivedLocalized<TIn, object, TOut>
        where TOut : class
    {
        public DerivedLocalized(ILocalized<TIn> baseLocalized, Func<TIn, TOut> transformationFunc)
            : base(baseLocalized, new ConstantLocalized<object>(null), (v, _) => transformationFunc(v))
        {
        }
    }
    public class DerivedLocalized<TIn1, TIn2, TOut>
        : ILocalized<TOut>
        where TOut : class
    {
        private readonly ILocalized<TIn1> baseLocalized1;
        private readonly ILocalized<TIn2> baseLocalized2;
        private readonly Func<TIn1, TIn2, TOut> transformationFunc;
        private TOut currentValue;
        private TOut invariantValue;
        private TIn1 lastBaseValue1;
        private TIn2 lastBaseValue2;
        /// <summary>
        /// Set at construction and on every source change; cleared once Value has read the sources.
        /// </summary>
        private bool currentValueIsStale;
        private readonly PropertyChangedEventArgs valueChangedEventArgs = new PropertyChangedEventArgs(nameof(Value));

        public DerivedLocalized(ILocalized<TIn1> baseLocalized1, ILocalized<TIn2> baseLocalized2, Func<TIn1, TIn2, TOut> transformationFunc)
        {
            currentValueIsStale = true;
            this.baseLocalized1 = baseLocalized1;
            this.baseLocalized2 = baseLocalized2;
            this.transformationFunc = transformationFunc;
            // The static handler gets this instance as its first argument and forwards to the
            // instance OnValueChanged.
            WeakEventHandler.RegisterPropertyChangedWeak(baseLocalized1, this, OnValueChanged);
            WeakEventHandler.RegisterPropertyChangedWeak(baseLocalized2, this, OnValueChanged);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public TOut Value
        {
            get
            {
                if (!currentValueIsStale) return currentValue;

                var newBaseValue1 = baseLocalized1.Value;
                var newBaseValue2 = baseLocalized2.Value;
                // A notification whose values equal the last ones used, by Equals, does not rerun
                // the transform; a null cached result always forces a rerun.
                var sameValue = Equals(lastBaseValue1, newBaseValue1)
                                && Equals(lastBaseValue2, newBaseValue2);
                if (!sameValue || currentValue == null)
                {
                    lastBaseValue1 = newBaseValue1;
                    lastBaseValue2 = newBaseValue2;
                    currentValue = transformationFunc(newBaseValue1, newBaseValue2);
                }
                currentValueIsStale = false;
                return currentValue;
            }
        }

        public TOut InvariantValue
        {
            get
            {
                // Built once from the sources' invariant values and not refreshed on change; a
                // null result is recomputed on every read.
                return invariantValue ?? 
                    (invariantValue = transformationFunc(baseLocalized1.InvariantValue, baseLocalized2.InvariantValue));
            }
        }

        private static void OnValueChanged(DerivedLocalized<TIn1, TIn2, TOut> that, object sender, PropertyChangedEventArgs args)
        {
            that.OnValueChanged();
        }

        private void OnValueChanged()
        {
            currentValueIsStale = true;
            PropertyChanged?.Invoke(this, valueChangedEventArgs);
        }
    }
}
