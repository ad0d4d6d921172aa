/*
 * Combines several localized values into one through a transformation and caches the combined
 * Value until any source reports a change.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace Syrora.SoundStudio.Localization
{
    /// <summary>
    /// A value made from a list of localized values, made again whenever one of them changes.
    /// </summary>
    public class DerivedListLocalized<TIn, TOut> : ILocalized<TOut> where TOut : class
    {
        private readonly List<ILocalized<TIn>> baseLocalized;
        private readonly Func<IEnumerable<TIn>, TOut> transformationFunc;
        private TOut currentValue;

        public DerivedListLocalized(IEnumerable<ILocalized<TIn>> baseLocalized, Func<IEnumerable<TIn>, TOut> transformationFunc)
        {
            // Copied to a list once, so the set of sources is fixed at construction and each
            // source gets exactly one handler.
            this.baseLocalized = baseLocalized.ToList();
            this.transformationFunc = transformationFunc;
            foreach (var item in this.baseLocalized)
            {
                item.PropertyChanged += OnValueChanged;
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Example: sources reading "a" and "b" with a transformation that joins with ", " give "a,
        /// b" on the first read; later reads return that cached string until OnValueChanged clears
        /// it.
        /// </summary>
        public TOut Value => currentValue ?? (currentValue = transformationFunc(baseLocalized.Select(l => l.Value).ToList()));

        /// <summary>
        /// Not cached: the transformation runs again on every read.
        /// </summary>
        public TOut InvariantValue => transformationFunc(baseLocalized.Select(l => l.InvariantValue).ToList());

        private void OnValueChanged(object sender, PropertyChangedEventArgs e)
        {
            currentValue = null;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Value)));
        }
    }
}
