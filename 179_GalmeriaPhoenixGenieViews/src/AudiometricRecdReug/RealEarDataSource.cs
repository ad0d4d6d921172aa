using System;
using System.Collections.Generic;
using System.Linq;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
// using Galmeria.Phoenix.Core;

namespace Galmeria.Phoenix.GenieViews.AudiometricRecdReug
{
    /// <summary>
    /// Holds the real ear data sets for the left and right sides.
    /// </summary>
    public sealed class RealEarDataSource : IEquatable<RealEarDataSource>
    {
        #region Public properties

        /// <summary>
        /// Occurs when the <see cref="IsRealEarDataChanged"/> property is changed.
        /// </summary>
        public event EventHandler RealEarDataChanged = delegate { };

        /// <summary>
        /// Initializes a new instance of the <see cref="RealEarDataSource"/> class.
        /// </summary>
        /// <param name="doNotRaiseEvents">Whether to raise events inside the class.</param>
        public RealEarDataSource(bool doNotRaiseEvents = false)
        {
            RealEarData = new ObservableSideable<RealEarDataSet>
                {
                    Left = new RealEarDataSet(),
                    Right = new RealEarDataSet()
                };

            // The snapshot kept by SaveChanges is built with true, so copying data into it raises
            // no change tracking of its own.
            if (!doNotRaiseEvents)
            {
                // Each set's DataChanged recomputes the flags through DataSetDataChanged, passing
                // the side whose set raised it.
                RealEarData.Sides.ForEach(side => RealEarData[side].DataChanged += (_, __) => DataSetDataChanged(side));
            }
        }

        /// <summary>
        /// Gets or sets the minimum value of the <see cref="RealEarDataSet"/> instances.
        /// </summary>
        /// <value>
        /// The minimum value.
        /// </value>
        public double Min { get; set; }

        /// <summary>
        /// Gets or sets the maximum value of the <see cref="RealEarDataSet"/> instances.
        /// </summary>
        /// <value>
        /// The maximum value.
        /// </value>
        public double Max { get; set; }

        /// <summary>
        /// Gets a value indicating whether the real ear data has been changed since the last <see cref="SaveChanges"/> call.
        /// </summary>
        /// <value>
        ///   <c>true</c> if the real ear data has been changed; otherwise, <c>false</c>.
        /// </value>
        public bool IsRealEarDataChanged
        {
            get
            {
                return this.isRealEarDataChanged;
            }

            private set
            {
                // The event fires only when the value actually flips, not on every recomputation.
                if (this.isRealEarDataChanged != value)
                {
                    this.isRealEarDataChanged = value;
                    this.RealEarDataChanged(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Determines whether the data on a specific side has changed.
        /// </summary>
        /// <param name="side">The side to check.</param>
        /// <returns>
        ///   <c>true</c> if the data has changed, <c>false</c> otherwise.
        /// </returns>
        public bool IsSideChanged(StrictSide side)
        {
            return this.isRealEarDataChangedForOneSide[side];
        }

        /// <summary>
        /// Gets the observable instances of the <see cref="RealEarDataSet"/> data sets stored in this instance, for both <see cref="StrictSide.Left"/> and <see cref="StrictSide.Right"/> sides.
        /// </summary>
        public ObservableSideable<RealEarDataSet> RealEarData { get; }

        #endregion

        #region Public methods

        /// <summary>
        /// Sets the min and max values for both <see cref="RealEarDataSet"/> instances.
        /// </summary>
        /// <param name="min">The min value.</param>
        /// <param name="max">The max value.</param>
        public void SetRange(double min, double max)
        {
            this.RealEarData.Left.SetRange(min, max);
            this.RealEarData.Right.SetRange(min, max);
            this.Min = min;
            this.Max = max;
        }

        /// <summary>
        /// Saves the current state of the data. The <see cref="IsRealEarDataChanged"/> property will tell whether data has been changed since the last save.
        /// </summary>
        /// <exception cref="System.InvalidOperationException">Thrown if the current state after the save is not equal to the saved one.</exception>
        public void SaveChanges()
        {
            // The snapshot exists only after the first save. Until then, DataSetDataChanged
            // compares against null, so any data change counts as changed.
            if (this.originalDataSource == null)
            {
                this.originalDataSource = new RealEarDataSource(true);
            }

            // Copies each side into the snapshot, which raises no events because it was created
            // with doNotRaiseEvents set to true.
            this.RealEarData.Sides.ForEach(side => this.originalDataSource.RealEarData[side].CopyDataFrom(this.RealEarData[side]));
            // Assigns the field rather than the property, so saving raises no RealEarDataChanged
            // event.
            this.isRealEarDataChanged = false;

            foreach (var side in this.isRealEarDataChangedForOneSide.Sides)
            {
                this.isRealEarDataChangedForOneSide[side] = false;
            }

            // Checks that the copy really matches. The change flags are already cleared when this
            // throws.
            if (!this.Equals(this.originalDataSource))
            {
                throw new InvalidOperationException("Error during saving data, current values are not equal to original ones.");
            }
        }

        /// <summary>
        /// Returns true whether the <see cref="RealEarData"/> instances hold any data on either sides.
        /// </summary>
        public bool HasRealEarData()
        {
            return this.HasRealEarData(StrictSide.Left) || this.HasRealEarData(StrictSide.Right);
        }

        /// <summary>
        /// Returns true whether the <see cref="RealEarData"/> instances hold any data on the specified side.
        /// </summary>
        /// <param name="side">The side.</param>
        public bool HasRealEarData(StrictSide side)
        {
            // Only these three origins are checked.
            return this.HasRealEarData(side, RealEarDataOrigin.Measured) || this.HasRealEarData(side, RealEarDataOrigin.Synthetic) || this.HasRealEarData(side, RealEarDataOrigin.Combined);
        }

        /// <summary>
        /// Returns true whether the <see cref="RealEarData"/> instances for the given side and origin hold any data.
        /// </summary>
        /// <param name="side">The side.</param>
        /// <param name="origin">The data origin.</param>
        public bool HasRealEarData(StrictSide side, RealEarDataOrigin origin)
        {
            return this.RealEarData[side][origin].Any();
        }

        /// <summary>
        /// Sets the given real ear data for the given side and origin.
        /// </summary>
        /// <param name="side">The side.</param>
        /// <param name="origin">The data origin.</param>
        /// <param name="points">The points to set as real ear data.</param>
        public void SetRealEarData(StrictSide side, RealEarDataOrigin origin, ICollection<AudiologicalPoint> points)
        {
            // Passes false for the last argument, whereas CopyRealEarData passes true.
            this.RealEarData[side].SetRealEarData(origin, points, false);
        }

        /// <summary>
        /// Copies the data from one side to another.
        /// </summary>
        /// <param name="sourceSide">The side to copy from.</param>
        /// <param name="origin">The data origin to copy.</param>
        public void CopyRealEarData(StrictSide sourceSide, RealEarDataOrigin origin)
        {
            // The target is the side opposite sourceSide. It receives the Clone() result, not the
            // source collection itself.
            this.RealEarData[sourceSide.Flip()].SetRealEarData(origin, this.RealEarData[sourceSide][origin].Clone(), true);
        }

        /// <summary>
        /// Clears the real ear data for the given side and origin.
        /// </summary>
        /// <param name="side">The side.</param>
        /// <param name="origin">The data origin.</param>
        public void ClearRealEarData(StrictSide side, RealEarDataOrigin origin)
        {
            this.RealEarData[side].ClearRealEarData(origin);
        }

        #endregion

        #region Private methods

        private void DataSetDataChanged(StrictSide side)
        {
            // Equality of the source covers both sides. The flag stored for this side compares
            // only this side with the snapshot.
            var changed = !this.Equals(this.originalDataSource);
            var sideChanged = this.originalDataSource == null || !this.RealEarData[side].Equals(this.originalDataSource.RealEarData[side]);
            // The per-side flag raises no RealEarDataChanged. Only the property set on the next
            // line does, and only on a transition.
            this.isRealEarDataChangedForOneSide[side] = sideChanged;
            this.IsRealEarDataChanged = changed;
        }

        #endregion

        #region Overriden methods

        /// <summary>
        /// Determines whether the specified <see cref="object"/> is equal to this instance.
        /// </summary>
        /// <param name="obj">The <see cref="object"/> to compare with this instance.</param>
        /// <returns>
        /// <c>true</c> if the specified <see cref="object"/> is equal to this instance; otherwise, <c>false</c>.
        /// </returns>
        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            // Requires the exact runtime type.
            if (obj.GetType() != this.GetType())
            {
                return false;
            }

            return this.Equals((RealEarDataSource)obj);
        }

        /// <summary>
        /// Returns a hash code for this instance.
        /// </summary>
        /// <returns>
        /// A hash code for this instance, suitable for use in hashing algorithms and data structures like a hash table.
        /// </returns>
        public override int GetHashCode()
        {
            // RealEarData is assigned in the constructor and has no setter, so the null fallback
            // applies only if that assignment yields null.
            return this.RealEarData?.GetHashCode() ?? 0;
        }

        #endregion

        #region Implementation of RealEarDataSource

        private RealEarDataSource originalDataSource;
        private bool isRealEarDataChanged;
        /// <summary>
        /// Both sides start as unchanged.
        /// </summary>
        private readonly ObservableSideable<bool> isRealEarDataChangedForOneSide = new ObservableSideable<bool>();

        #endregion

        /// <summary>
        /// Determines whether the specified <see cref="RealEarDataSource" /> is equal to this instance.
        /// </summary>
        /// <param name="other">The <see cref="RealEarDataSource" /> to compare with this instance.</param>
        /// <returns>
        ///   <c>true</c> if the specified <see cref="RealEarDataSource" /> is equal to this instance; otherwise, <c>false</c>.
        /// </returns>
        public bool Equals(RealEarDataSource other)
        {
            if (other == null)
            {
                return false;
            }

            var equals = true;

            // Once a side differs, the remaining sides are not compared. Min and Max take no part
            // in equality.
            this.RealEarData.Sides.ForEach(side => equals = equals && this.RealEarData[side].Equals(other.RealEarData[side]));
            return equals;
        }
    }
}
