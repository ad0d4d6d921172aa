/*
 * Keeps one point collection per real-ear data origin, tracks which origin is selected, and raises
 * DataChanged when the data or the selection changes. Only the Rem and RemInSitu collections are
 * watched. A change that brings in different points, or a property change on one of their points,
 * selects that origin, and emptying a selected one falls back to Predicted. The isUpdating counter
 * brackets SetRealEarData, ClearRealEarData and CopyDataFrom, so the handlers they trigger raise
 * no DataChanged of their own. Those methods then notify once or not at all. Equality covers the
 * modification date, the selection and every origin's points.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Collections.Generic;
using System.ComponentModel;

namespace Galmeria.Phoenix.CommonUI.Support
{
    public class RealEarDataSet
    {
        private readonly AudiologicalPointCollection predicted;
        private readonly AudiologicalPointCollection rem;
        private readonly AudiologicalPointCollection remInSitu;
        private readonly AudiologicalPointCollection synthetic = new AudiologicalPointCollection();
        private readonly AudiologicalPointCollection combined = new AudiologicalPointCollection();
        /// <summary>
        /// Counts bulk updates in progress. DataChanged is raised only while it is zero, and the
        /// point handlers leave the selection alone while it is above zero.
        /// </summary>
        private int isUpdating;

        public DateTime ModificationDate { get; set; }
        public RealEarDataOrigin SelectedRealEarDataOrigin { get; private set; }

        public RealEarDataSet()
        {
            predicted = new AudiologicalPointCollection();
            rem = new AudiologicalPointCollection();
            remInSitu = new AudiologicalPointCollection();
            // Predicted, Synthetic and Combined are not subscribed, so changing them raises no
            // DataChanged and never moves the selection by itself.
            rem.CollectionChanged += RemCollectionChanged;
            remInSitu.CollectionChanged += RemInsutuCollectionChanged;
        }

        public event EventHandler DataChanged;

        public AudiologicalPointCollection this[RealEarDataOrigin origin]
        {
            get
            {
                switch (origin)
                {
                    case RealEarDataOrigin.Predicted:
                        return predicted;
                    case RealEarDataOrigin.Rem:
                        return rem;
                    case RealEarDataOrigin.RemInSitu:
                        return remInSitu;
                    case RealEarDataOrigin.Synthetic:
                        return synthetic;
                    case RealEarDataOrigin.Combined:
                        return combined;
                    default:
                        // Any value other than the five listed, including Undefined, throws here.
                        throw new ArgumentOutOfRangeException("origin", string.Format(CultureInfo.InvariantCulture, "RECD/REUG data origin must be either 'Predicted', 'Rem', 'RemInSitu', 'Synthetic' or 'Combined'"));
                }
            }
        }

        /// <summary>
        /// Holds every enum value except Undefined, so the loops in CopyDataFrom and Equals never
        /// pass Undefined to the indexer, which would throw for it.
        /// </summary>
        private IEnumerable<RealEarDataOrigin> RealEarDataOrigins { get; } = Enum.GetValues(typeof(RealEarDataOrigin))
            .Cast<RealEarDataOrigin>()
            .Where(origin => origin != RealEarDataOrigin.Undefined);

        public void SetRealEarDataOrigin(RealEarDataOrigin value, bool notifyListeners)
        {
            SelectedRealEarDataOrigin = value;
            if (notifyListeners)
                OnDataChanged();
        }

        public void SetRange(double min, double max)
        {
            predicted.Min = min;
            rem.Min = min;
            remInSitu.Min = min;
            predicted.Max = max;
            rem.Max = max;
            remInSitu.Max = max;
            synthetic.Min = min;
            synthetic.Max = max;
            combined.Min = min;
            combined.Max = max;
        }

        public void SetRealEarData(RealEarDataOrigin origin, IEnumerable<AudiologicalPoint> points, bool notifyListeners = false)
        {
            // The collection's own change handler still updates the selection during Reset, but
            // its DataChanged is held back. When notifyListeners is true, the selection is then
            // forced to origin and a single DataChanged follows.
            isUpdating++;
            this[origin].Reset(points);
            isUpdating--;

            if (notifyListeners)
            {
                SelectedRealEarDataOrigin = origin;
                OnDataChanged();
            }
        }

        public void ClearRealEarData(RealEarDataOrigin origin)
        {
            isUpdating++;
            this[origin].Clear();
            isUpdating--;

            // Raised outside the bracket, so a clear notifies exactly once unless another update
            // is already in progress.
            OnDataChanged();
        }

        public void CopyDataFrom(RealEarDataSet sourceDataSet)
        {
            //must not notify listeners
            isUpdating++;
            // Collections already equal to the source are skipped, so no collection-changed
            // handling runs for them. Differing ones are reset from the source collection's
            // Clone() rather than from the collection itself.
            RealEarDataOrigins.ForEach(origin =>
                                       {
                                           if (!this[origin].EqualsTo(sourceDataSet[origin]))
                                               this[origin].Reset(sourceDataSet[origin].Clone());
                                       });
            // Copied after the resets, so any selection the Rem and RemInSitu handlers made during
            // them is overwritten by the source's.
            SelectedRealEarDataOrigin = sourceDataSet.SelectedRealEarDataOrigin;
            ModificationDate = sourceDataSet.ModificationDate;
            isUpdating--;
        }

        /// <summary>
        /// Keeps the selection in step with a measured collection and moves point subscriptions
        /// from the outgoing items to the incoming ones, so a removed point no longer affects the
        /// selection.
        /// </summary>
        private void MeasuredDataCollectionChanged(AudiologicalPointCollectionChangedEventArgs e, RealEarDataOrigin origin)
        {
            // Null or empty NewItems counts as a clear, and an emptied measured collection that was
            // selected (or with no selection yet) falls back to Predicted.
            bool wasReset = e.NewItems == null || e.NewItems.Count == 0;
            if (origin != RealEarDataOrigin.Predicted && wasReset
                && (SelectedRealEarDataOrigin == origin || SelectedRealEarDataOrigin == RealEarDataOrigin.Undefined))
                SelectedRealEarDataOrigin = RealEarDataOrigin.Predicted;
            else if (!wasReset && !AreEqual(e.NewItems, e.OldItems))
                SelectedRealEarDataOrigin = origin;

            if (origin != RealEarDataOrigin.Predicted)
            {
                if (e.NewItems != null)
                {
                    foreach (var point in e.NewItems)
                    {
                        if (origin == RealEarDataOrigin.Rem)
                            point.PropertyChanged += OnAudiologicalRemPointPropertyChanged;
                        else if (origin == RealEarDataOrigin.RemInSitu)
                            point.PropertyChanged += OnAudiologicalRemInSituPointPropertyChanged;
                    }
                }
                if (e.OldItems != null)
                {
                    foreach (var point in e.OldItems)
                    {
                        if (origin == RealEarDataOrigin.Rem)
                            point.PropertyChanged -= OnAudiologicalRemPointPropertyChanged;
                        else if (origin == RealEarDataOrigin.RemInSitu)
                            point.PropertyChanged -= OnAudiologicalRemInSituPointPropertyChanged;
                    }
                }
            }
            
            OnDataChanged();
        }

        /// <summary>
        /// Two nulls count as equal and one null as different. Otherwise the lists must match in
        /// length and order, point by point, using AudiologicalPoint's value equality.
        /// </summary>
        private static bool AreEqual(IList<AudiologicalPoint> newItems, IList<AudiologicalPoint> oldItems)
        {
            if (newItems == null && oldItems != null) return false;
            if (newItems != null && oldItems == null) return false;
            return newItems == null || newItems.SequenceEqual(oldItems);
        }

        private void RemCollectionChanged(object sender, AudiologicalPointCollectionChangedEventArgs e)
        {
            MeasuredDataCollectionChanged(e, RealEarDataOrigin.Rem);
        }

        private void RemInsutuCollectionChanged(object sender, AudiologicalPointCollectionChangedEventArgs e)
        {
            MeasuredDataCollectionChanged(e, RealEarDataOrigin.RemInSitu);
        }

        private void OnDataChanged()
        {
            if (isUpdating == 0 && DataChanged != null)
                DataChanged(this, new EventArgs());
        }

        private void OnAudiologicalRemPointPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Point edits made during a bulk update do not change the selection. Outside one,
            // editing a Rem point selects Rem before listeners are told.
            if (isUpdating == 0)
                SelectedRealEarDataOrigin = RealEarDataOrigin.Rem;
            OnDataChanged();
        }

        private void OnAudiologicalRemInSituPointPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (isUpdating == 0)
                SelectedRealEarDataOrigin = RealEarDataOrigin.RemInSitu;
            OnDataChanged();
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;
            if (ReferenceEquals(this, obj))
                return true;
            if (obj.GetType() != GetType())
                return false;

            return Equals((RealEarDataSet)obj);
        }

        public bool Equals(RealEarDataSet other)
        {
            bool equals = DateTime.Equals(ModificationDate, other.ModificationDate);
            equals = equals && SelectedRealEarDataOrigin == other.SelectedRealEarDataOrigin;
            RealEarDataOrigins.ForEach(type => equals = equals && this[type].EqualsTo(other[type]));
            return equals;
        }

        public override int GetHashCode()
        {
            // Only the date and the selection are hashed, which keeps equal sets on equal hashes,
            // since Equals requires both to match.
            return ModificationDate.GetHashCode() * 397 ^ SelectedRealEarDataOrigin.GetHashCode();
        }
    }
}
