/*
 * Subclasses Lazy<T> without adding any behaviour. Each constructor passes its arguments straight
 * to the matching base constructor.
 */
using System;
using System.Threading;

namespace Syrora.MpHal.HearingInstrumentCore.Composition
{
    public class Lazier<T> : Lazy<T>
    {
        public Lazier() { }

        public Lazier(bool isThreadSafe) : base(isThreadSafe) { }

        public Lazier(Func<T> valueFactory) : base(valueFactory) { }

        public Lazier(Func<T> valueFactory, bool isThreadSafe) : base(valueFactory, isThreadSafe) { }

        public Lazier(Func<T> valueFactory, LazyThreadSafetyMode mode) : base(valueFactory, mode) { }
    }
}
