/*
 * Tracks audiometry data for both sides against a saved snapshot, so a UI can tell whether
 * anything was edited, commit the edits or roll them back. SaveChanges copies the current
 * audiograms into a private AudiometrySource built without event hooks, and DiscardChanges copies
 * them back. Changes to the InSitu point collections, and to the points inside them, are forwarded
 * as AudiogramChanged and cause IsAudiometryChanged to be recomputed against the snapshot. The
 * snapshot is created only in SaveChanges, so DiscardChanges, HasOriginalAudiogram and
 * HasAudiogramChanged need SaveChanges to have run first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galmeria.Phoenix.CommonUI.Core;
using Galmeria.Phoenix.CommonUI.Support.AudiogramSupport;

namespace Galmeria.Phoenix.CommonUI.Support.InSituAudiometry
{
    public class AudiometrySource : NotifyPropertyChanged
    {
        /// <summary>
        /// Snapshot of the last saved state, null until the first SaveChanges. Until then
        /// Equals(originalAudiometrySource) returns false, so any recomputation sets
        /// IsAudiometryChanged to true.
        /// </summary>
        private AudiometrySource originalAudiometrySource;

        /// <summary>
        /// While true, the change handlers still raise AudiogramChanged but skip recomputing
        /// IsAudiometryChanged. This keeps bulk updates from being compared against the snapshot at
        /// each intermediate step.
        /// </summary>
        private bool areAudiogramPointsUpdating;

        /// <summary>
        /// The three audiogram types that saving, discarding and equality walk for every side. A
        /// new array is built on each access.
        /// </summary>
        private static IEnumerable<AudiogramType> AudiogramTypes => new[]
        {
            AudiogramType.Ac,
            AudiogramType.Bc,
            AudiogramType.InSitu
        };

        /// <param name="doNotRaiseEvents">
        ///     Flag indicating whether to hook to audiogram points collection change events or not.
        ///     Typically, should be initialized to true temporarily only.
        /// </param>
        public AudiometrySource(bool doNotRaiseEvents = false)
        {
            Audiogram = new ObservableSideable<AudiogramSet>
            {
                Left = new AudiogramSet(),
                Right = new AudiogramSet()
            };

            Stimulus = new ObservableSideable<AudiogramPoint>();

            // The snapshot is built with doNotRaiseEvents true, so it gets no handlers and its
            // resets in SaveChanges raise nothing. Only the InSitu collections are hooked, so AC
            // and BC edits raise no AudiogramChanged and don't update IsAudiometryChanged.
            if (!doNotRaiseEvents)
            {
                Audiogram.Sides.ForEach(
                    side => { Audiogram[side][AudiogramType.InSitu].CollectionChanged += OnAudiogramPointsCollectionChanged; });

                // Forwards every stimulus property change, with its sender and arguments
                // unchanged, to StimulusChanged subscribers.
                Stimulus.PropertyChanged +=
                    (sender, args) => { StimulusChanged(sender, args); };
            }
        }

        public int ModuleId { get; set; }

        public string Id { get; set; }

        public bool HasOriginalAudiogram(StrictSide side, AudiogramType type)
        {
            return originalAudiometrySource.HasAudiogram(side, type);
        }

        public bool IsAudiometryChanged
        {
            get => GetBackingValue<bool>();
            private set => SetBackingValue(value);
        }

        public DateTime? ModificationDate { get; set; }

        public ObservableSideable<AudiogramSet> Audiogram { get; private set; }

        public ObservableSideable<AudiogramPoint> Stimulus { get; private set; }

        /// <summary>
        /// Both events start with an empty handler, so they can be invoked without a null check
        /// even when nobody has subscribed.
        /// </summary>
        public event System.ComponentModel.PropertyChangedEventHandler StimulusChanged = (_, __) => { };

        public event EventHandler AudiogramChanged = (_, __) => { };

        public void SaveChanges()
        {
            if (originalAudiometrySource == null)
            {
                originalAudiometrySource = new AudiometrySource(true);
            }

            originalAudiometrySource.ModuleId = ModuleId;
            originalAudiometrySource.Id = Id;
            originalAudiometrySource.ModificationDate = ModificationDate;
            Audiogram.Sides.ForEach(side =>
            {
                AudiogramTypes.ForEach(type =>
                {
                    // Only audiograms that differ from the snapshot are replaced, each with a
                    // clone of the live set rather than the live set itself.
                    if (!Audiogram[side][type].EqualsTo(originalAudiometrySource.Audiogram[side][type]))
                    {
                        originalAudiometrySource.Audiogram[side][type].Reset(Audiogram[side][type].Clone());
                    }
                });
            });
            IsAudiometryChanged = false;
            // Checks that the copy made the snapshot equal to this source. A mismatch throws after
            // IsAudiometryChanged has already been cleared.
            if (!Equals(originalAudiometrySource))
            {
                throw new InvalidOperationException("Error during saving data, current values are not equal to original ones.");
            }
        }

        public void DiscardChanges()
        {
            ModuleId = originalAudiometrySource.ModuleId;
            Id = originalAudiometrySource.Id;
            ModificationDate = originalAudiometrySource.ModificationDate;
            areAudiogramPointsUpdating = true; //Flag is used to inform from multiple UI controls that collection is still updating
            // Resetting a differing live InSitu collection fires
            // OnAudiogramPointsCollectionChanged. The flag stops those calls from recomputing
            // IsAudiometryChanged until every type is restored; afterwards the property is set to
            // false directly.
            Audiogram.Sides.ForEach(
                side =>
                {
                    AudiogramTypes.ForEach(type =>
                    {
                        if (!Audiogram[side][type].EqualsTo(originalAudiometrySource.Audiogram[side][type]))
                        {
                            Audiogram[side][type].Reset(originalAudiometrySource.Audiogram[side][type].Clone());
                        }
                    });
                });
            areAudiogramPointsUpdating = false;
            IsAudiometryChanged = false;
            if (!Equals(originalAudiometrySource))
            {
                throw new InvalidOperationException("Error during discarding data, current values are not equal to original ones.");
            }
        }

        public bool HasInSituAudiogram()
        {
            return HasAudiogram(StrictSide.Left, AudiogramType.InSitu) || HasAudiogram(StrictSide.Right, AudiogramType.InSitu);
        }

        public bool HasAudiogram(StrictSide side)
        {
            return HasAudiogram(side, AudiogramType.Ac) || HasAudiogram(side, AudiogramType.Bc) || HasAudiogram(side, AudiogramType.InSitu);
        }

        /// <summary>
        /// A type counts as present when its set holds at least one point.
        /// </summary>
        public bool HasAudiogram(StrictSide side, AudiogramType type)
        {
            return Audiogram[side][type].Any();
        }

        /// <summary>
        /// Examples: if the snapshot has left InSitu points and the live set was cleared, the first
        /// check returns true. If both are empty, the result is false. If both are non-empty, it is
        /// true only when EqualsTo reports a difference.
        /// </summary>
        public bool HasAudiogramChanged(StrictSide side, AudiogramType type)
        {
            if (originalAudiometrySource.HasAudiogram(side, type) && !HasAudiogram(side, type))
            {
                return true;
            }

            if (!originalAudiometrySource.HasAudiogram(side, type) && HasAudiogram(side, type))
            {
                return true;
            }

            if (originalAudiometrySource.HasAudiogram(side, type) && HasAudiogram(side, type))
            {
                var originalAudiogram = originalAudiometrySource.Audiogram[side][type];
                var audiogram = Audiogram[side][type];
                return !originalAudiogram.EqualsTo(audiogram);
            }

            return false;
        }

        /// <summary>
        /// Replaces one set's points in a single Reset with the flag raised. InSitu handlers still
        /// forward AudiogramChanged, but IsAudiometryChanged is not recomputed here.
        /// </summary>
        public void AddAudiogram(StrictSide side, AudiogramType type, ICollection<AudiogramPoint> uiAudiogramPoints)
        {
            areAudiogramPointsUpdating = true;
            Audiogram[side][type].Reset(uiAudiogramPoints);
            areAudiogramPointsUpdating = false;
        }

        /// <summary>
        /// The clear goes through the handlers with recomputation suppressed, and
        /// IsAudiometryChanged is then recomputed once against the snapshot. The ?. skips the clear
        /// when the indexer yields null.
        /// </summary>
        public void ClearAudiogram(StrictSide side, AudiogramType type)
        {
            areAudiogramPointsUpdating = true;
            Audiogram[side][type]?.Clear();
            areAudiogramPointsUpdating = false;
            IsAudiometryChanged = !Equals(originalAudiometrySource);
        }

        /// <summary>
        /// Clears only the side's InSitu audiogram, leaving AC and BC untouched, then recomputes
        /// the change flag the same way ClearAudiogram does.
        /// </summary>
        public void ClearAudiogramSet(StrictSide side)
        {
            areAudiogramPointsUpdating = true;
            Audiogram[side][AudiogramType.InSitu]?.Clear();
            areAudiogramPointsUpdating = false;
            IsAudiometryChanged = !Equals(originalAudiometrySource);
        }

        /// <summary>
        /// AudiogramChanged is raised first, even during suppressed updates. Added points are
        /// subscribed and removed ones unsubscribed, so edits to a single point's properties also
        /// reach OnAudiogramPointPropertyChanged.
        /// </summary>
        private void OnAudiogramPointsCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            AudiogramChanged(sender, e);
            if (e.NewItems != null)
            {
                foreach (AudiogramPoint newAudiogramPoint in e.NewItems)
                {
                    newAudiogramPoint.PropertyChanged += OnAudiogramPointPropertyChanged;
                }
            }

            if (e.OldItems != null)
            {
                foreach (AudiogramPoint newAudiogramPoint in e.OldItems)
                {
                    newAudiogramPoint.PropertyChanged -= OnAudiogramPointPropertyChanged;
                }
            }

            if (!areAudiogramPointsUpdating)
            {
                IsAudiometryChanged = !Equals(originalAudiometrySource);
            }
        }

        /// <summary>
        /// Fires for property edits on points that are currently in a hooked InSitu collection.
        /// </summary>
        private void OnAudiogramPointPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            AudiogramChanged(sender, e);
            if (!areAudiogramPointsUpdating)
            {
                IsAudiometryChanged = !Equals(originalAudiometrySource);
            }
        }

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

            // Compares exact runtime types, so an instance of a derived type never equals an
            // AudiometrySource.
            if (obj.GetType() != GetType())
            {
                return false;
            }

            return Equals((AudiometrySource) obj);
        }

        /// <summary>
        /// Compares ModuleId, Id and ModificationDate, then every side and type with EqualsTo;
        /// Stimulus is not part of equality. The lambda can't exit early, so it keeps ANDing after
        /// equals becomes false.
        /// </summary>
        public bool Equals(AudiometrySource other)
        {
            if (ReferenceEquals(other, null))
            {
                return false;
            }

            var equals = ModuleId == other.ModuleId && string.Equals(Id, other.Id) && ModificationDate.Equals(other.ModificationDate);
            Audiogram.Sides.ForEach(side =>
            {
                AudiogramTypes.ForEach(type =>
                {
                    equals = equals && Audiogram[side][type].EqualsTo(other.Audiogram[side][type]);
                });
            });
            return equals;
        }

        /// <summary>
        /// Hashes only the scalar values that Equals also compares, so equal sources share a hash.
        /// The unchecked block lets the multiplication by 397 wrap on overflow.
        /// </summary>
        public override int GetHashCode()
        {
            unchecked
            {
                var hashCode = ModuleId.GetHashCode();
                hashCode = (hashCode * 397) ^ (Id != null ? Id.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ ModificationDate.GetHashCode();
                return hashCode;
            }
        }
    }
}
