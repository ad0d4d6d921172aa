/*
 * Optional-value type: Some holds a value and None holds none. Match calls exactly one of the two
 * delegates, passing the value only to the some branch. The static Alternative class offers a
 * factory method for each case.
 */
using System;

namespace Syrora.MpHal.MediumService.Common.Android.Utils
{
    public abstract class Alternative<T>
    {
        public abstract void Match(Action<T> some, Action none);
        public abstract TRes Match<TRes>(Func<T, TRes> some, Func<TRes> none);

        protected Alternative()
        {
        }
    }

    public sealed class Some<T> : Alternative<T>
    {
        /// <summary>
        /// Private, so the value can be read only through Match.
        /// </summary>
        private T Value { get; }

        public Some(T value)
        {
            this.Value = value;
        }

        public override void Match(Action<T> some, Action none)
        {
            some(this.Value);
        }

        public override TRes Match<TRes>(Func<T, TRes> some, Func<TRes> none)
        {
            return some(this.Value);
        }
    }

    public sealed class None<T> : Alternative<T>
    {
        /// <summary>
        /// Ignores the some delegate, which may be null here. In Some, a null some delegate throws
        /// NullReferenceException.
        /// </summary>
        public override void Match(Action<T> some, Action none)
        {
            none();
        }

        public override TRes Match<TRes>(Func<T, TRes> some, Func<TRes> none)
        {
            return none();
        }
    }

    public static class Alternative
    {
        public static Some<T> Some<T>(T value)
        {
            return new Some<T>(value);
        }

        public static None<T> None<T>()
        {
            return new None<T>();
        }
    }
}
