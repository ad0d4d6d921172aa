using System;
using Galmeria.Phoenix.Application.ApplicationCore;

namespace Galmeria.Phoenix.CommonUI
{
    /// <summary>
    /// A left and a right value that notify their changes (the observable form of Sideable&lt;T&gt;).
    /// </summary>
    public class ObservableSideable<T> : PhoenixLanguageAwareBase, System.Collections.Generic.IEnumerable<T>
    {
        public ObservableSideable()
        {
        }

        public ObservableSideable(Lazy<IEventAggregator> eventAggregator) : base(eventAggregator)
        {
        }

        public ObservableSideable(T left, T right)
        {
            Left = left;
            Right = right;
        }

        public T Left
        {
            get => GetBackingValue<T>();
            set => SetBackingValue(value);
        }

        public T Right
        {
            get => GetBackingValue<T>();
            set => SetBackingValue(value);
        }

        /// <summary>
        /// Both sides, right first.
        /// </summary>
        public StrictSide[] Sides => new[] { StrictSide.Right, StrictSide.Left };

        /// <summary>
        /// Whether the side holds a value (not the type's default, e.g. an instrument is selected on it).
        /// </summary>
        public bool HasLeft => !System.Collections.Generic.EqualityComparer<T>.Default.Equals(Left, default);

        public bool HasRight => !System.Collections.Generic.EqualityComparer<T>.Default.Equals(Right, default);

        public bool HasAny => HasLeft || HasRight;

        public bool HasBoth => HasLeft && HasRight;

        /// <summary>
        /// The plain (not observable) copy of the two values.
        /// </summary>
        public Sideable<T> ToSideable => new Sideable<T> { Left = Left, Right = Right };

        /// <summary>
        /// The read-only copy of the two values (179's DetectConnectOneWindowViewModel hands its selection so to the notifications).
        /// </summary>
        public ReadOnlySideable<T> ToReadOnlySideable => new ReadOnlySideable<T>(Left, Right);

        /// <summary>
        /// The values of the sides that hold one (HasRight/HasLeft, in the order of Sides): 179's view models query them
        /// with LINQ (BatteriesViewModel "First() throws if no instrument is selected", PediatricSettingsViewModel Sides.First(),
        /// QuickToolsUpdaterViewModel Where, SoundPerceptionViewModel SelectMany).
        /// </summary>
        public System.Collections.Generic.IEnumerator<T> GetEnumerator()
        {
            if (HasRight)
            {
                yield return Right;
            }

            if (HasLeft)
            {
                yield return Left;
            }
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();

        public T this[StrictSide side]
        {
            get => side == StrictSide.Left ? Left : Right;
            set
            {
                if (side == StrictSide.Left)
                {
                    Left = value;
                }
                else
                {
                    Right = value;
                }
            }
        }
    }
}
