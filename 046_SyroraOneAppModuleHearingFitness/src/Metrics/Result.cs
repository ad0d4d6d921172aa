/*
 * Outcome types for a measured value with its accuracy: precise and inaccurate results share the
 * value/accuracy pair and differ only by type, which callers test with type patterns, while
 * NoResult marks a missing measurement.
 */
using Syrora.OneApp.Lib.InternalFramework.Numbers;

namespace Syrora.OneApp.Module.HearingFitness.Core.Metrics
{
    public abstract record Result<T> : IResult where T : class, IComparable
    {
        public T Value { get; init; }

        public T Accuracy { get; init; }

        protected Result(T Value, T Accuracy)
        {
            this.Value = Value;
            this.Accuracy = Accuracy;
        }
    }

    public sealed record PreciseResult<T> : Result<T> where T : class, IComparable
    {
        public PreciseResult(T Value, T Accuracy) : base(Value, Accuracy)
        {
        }
    }

    public sealed record InaccurateResult<T> : Result<T> where T : class, IComparable
    {
        public InaccurateResult(T Value, T Accuracy) : base(Value, Accuracy)
        {
        }
    }

    public sealed record NoResult : IResult;
}
