/*
 * Keeps the left and right audiogram sets being edited, plus a snapshot of the last saved state.
 * The snapshot is another instance, built through CreateAudiogramSource(true) on the first
 * SaveChanges. Each edit, whether through the Add/Copy/Clear methods or through point and
 * collection events, recomputes IsAudiogramChanged by comparing the current state with the
 * snapshot. SaveChanges copies the current state into the snapshot and DiscardChanges copies it
 * back. Because the snapshot is null until the first save, SaveChanges must run before
 * HasOriginalAudiogram, HasAudiogramChanged or DiscardChanges.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.Specialized;
using System.ComponentModel;
using Galmeria.Phoenix.CommonUI.Core;

namespace Galmeria.Phoenix.CommonUI.Support.AudiogramSupport
{
    public abstract class AudiogramSourceBase : NotifyPropertyChanged
    {
        /// <summary>
        /// Holds the last saved state. It is created without event wiring, so changes made to it
        /// never touch any change flag. Until the first SaveChanges it is null, and Equals(null)
        /// returns false, so any edit before then marks the audiogram as changed.
        /// </summary>
        private AudiogramSourceBase originalAudiogramSource;
        /// <summary>
        /// Set while a bulk Reset or Clear runs. The collection and point handlers then skip
        /// recomputing IsAudiogramChanged for every item, and the caller recomputes it once
        /// afterwards.
        /// </summary>
        private bool areAudiogramPointsUpdating;

        public abstract IEnumerable<AudiogramType> AudiogramTypes { get; }

        public event EventHandler AudiogramChanged = delegate { };
        public event EventHandler SelectedAudiogramTypeChanged = delegate { };

        protected AudiogramSourceBase(bool doNotRaiseEvents = false)
        {
            Audiogram = new ObservableSideable<AudiogramSet>
            {
                Left = new AudiogramSet(),
                Right = new AudiogramSet()
            };

            // Only collections for the types in AudiogramTypes at construction get a handler. Each
            // point added later through these collections gets its own PropertyChanged handler.
            if (!doNotRaiseEvents)
            {
                Audiogram.Sides.ForEach(side => AudiogramTypes.ForEach(type => Audiogram[side][type].CollectionChanged += OnAudiogramPointsCollectionChanged));
            }
        }

        public int ModuleId { get; set; }

        public string Id { get; set; }

        public bool HasOriginalAudiogram(StrictSide side, AudiogramType type)
        {
            return originalAudiogramSource.HasAudiogram(side, type);
        }

        public bool IsAudiogramChanged
        {
            get => GetBackingValue<bool>();
            private set
            {
                SetBackingValue(value);

                // AudiogramChanged fires on every assignment, including one that leaves the value
                // unchanged.
                AudiogramChanged(this, EventArgs.Empty);
            }
        }

        public DateTime? ModificationDate { get; set; }

        public ObservableSideable<AudiogramSet> Audiogram { get; }

        public AudiogramType SelectedAudiogramType
        {
            get => GetBackingValue<AudiogramType>();
            set
            {
                SetBackingValue(value);

                SelectedAudiogramTypeChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// The result must have the same runtime type as this instance. Otherwise Equals returns
        /// false and SaveChanges and DiscardChanges throw.
        /// </summary>
        protected abstract AudiogramSourceBase CreateAudiogramSource(bool doNotRaiseEvents);

        public void SaveChanges()
        {
            if (originalAudiogramSource == null)
            {
                originalAudiogramSource = CreateAudiogramSource(true);
            }

            originalAudiogramSource.ModuleId = ModuleId;
            originalAudiogramSource.Id = Id;
            originalAudiogramSource.ModificationDate = ModificationDate;
            Audiogram.Sides.ForEach(side =>
            {
                AudiogramTypes.ForEach(type =>
                {
                    // Only sets that differ are replaced. Each gets a clone, so that later edits
                    // to the current points do not change the snapshot.
                    if (!Audiogram[side][type].EqualsTo(originalAudiogramSource.Audiogram[side][type]))
                    {
                        originalAudiogramSource.Audiogram[side][type].Reset(Audiogram[side][type].Clone());
                    }
                });
            });
            // The flag is cleared before the check below, so it is already false if the exception
            // is thrown.
            IsAudiogramChanged = false;

            if (!Equals(originalAudiogramSource))
            {
                throw new InvalidOperationException("Error during saving data, current values are not equal to original ones.");
            }
        }

        public void DiscardChanges()
        {
            ModuleId = originalAudiogramSource.ModuleId;
            Id = originalAudiogramSource.Id;
            ModificationDate = originalAudiogramSource.ModificationDate;
            // The flag is held during the resets so that the point and collection handlers do not
            // recompute the flag against a half-restored state. SelectedAudiogramType is neither
            // restored nor compared.
            areAudiogramPointsUpdating = true;
            Audiogram.Sides.ForEach(side =>
            {
                AudiogramTypes.ForEach(type =>
                {
                    if (!Audiogram[side][type].EqualsTo(originalAudiogramSource.Audiogram[side][type]))
                    {
                        Audiogram[side][type].Reset(originalAudiogramSource.Audiogram[side][type].Clone());
                    }
                });
            });
            areAudiogramPointsUpdating = false;
            IsAudiogramChanged = false;

            if (!Equals(originalAudiogramSource))
            {
                throw new InvalidOperationException("Error during discarding data, current values are not equal to original ones.");
            }
        }

        public bool HasAudiogram()
        {
            return HasAudiogram(StrictSide.Left) || HasAudiogram(StrictSide.Right);
        }

        public bool HasAudiogram(StrictSide side)
        {
            // Only the Ac, Bc and Ucl types are checked, whatever AudiogramTypes contains.
            return HasAudiogram(side, AudiogramType.Ac) || HasAudiogram(side, AudiogramType.Bc) || HasAudiogram(side, AudiogramType.Ucl);
        }

        public bool HasAudiogram(StrictSide side, AudiogramType type)
        {
            return Audiogram[side][type].Any();
        }

        public bool HasAudiogramChanged(StrictSide side, AudiogramType type)
        {
            // There are four cases: the set was removed, the set was added, both sets exist and
            // their points are compared, or neither exists and nothing has changed.
            if (originalAudiogramSource.HasAudiogram(side, type) && (!HasAudiogram(side, type)))
            {
                return true;
            }

            if ((!originalAudiogramSource.HasAudiogram(side, type)) && HasAudiogram(side, type))
            {
                return true;
            }

            if (originalAudiogramSource.HasAudiogram(side, type) && HasAudiogram(side, type))
            {
                var backup = originalAudiogramSource.Audiogram[side][type];
                var current = Audiogram[side][type];

                return !backup.EqualsTo(current);
            }

            return false;
        }

        public void AddAudiogram(StrictSide side, AudiogramType type, ICollection<AudiogramPoint> uiAudiogramPoints)
        {
            areAudiogramPointsUpdating = true;
            Audiogram[side][type].Reset(uiAudiogramPoints);
            areAudiogramPointsUpdating = false;

            IsAudiogramChanged = !Equals(originalAudiogramSource);
        }

        public void CopyAudiogram(StrictSide sourceSide, AudiogramType type)
        {
            areAudiogramPointsUpdating = true;
            // Replaces the other side's set of the same type with a clone of this side's set.
            Audiogram[sourceSide.Flip()][type].Reset(Audiogram[sourceSide][type].Clone());
            areAudiogramPointsUpdating = false;

            IsAudiogramChanged = !Equals(originalAudiogramSource);
        }

        public void ClearAudiogram(StrictSide side, AudiogramType type)
        {
            areAudiogramPointsUpdating = true;
            Audiogram[side][type].Clear();
            areAudiogramPointsUpdating = false;

            IsAudiogramChanged = !Equals(originalAudiogramSource);
        }

        public void ClearAudiogramSet(StrictSide side)
        {
            areAudiogramPointsUpdating = true;
            AudiogramTypes.ForEach(type =>
            {
                Audiogram[side][type].Clear();
            });
            areAudiogramPointsUpdating = false;

            IsAudiogramChanged = !Equals(originalAudiogramSource);
        }

        private void OnAudiogramPointsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Items are subscribed and unsubscribed even while the flag is set, so every point in
            // a collection stays wired after a bulk Reset or Clear.
            if (e.NewItems != null)
            {
                foreach (AudiogramPoint point in e.NewItems)
                {
                    point.PropertyChanged += OnAudiogramPointPropertyChanged;
                }
            }

            if (e.OldItems != null)
            {
                foreach (AudiogramPoint point in e.OldItems)
                {
                    point.PropertyChanged -= OnAudiogramPointPropertyChanged;
                }
            }

            if (!areAudiogramPointsUpdating)
            {
                IsAudiogramChanged = !Equals(originalAudiogramSource);
            }
        }

        private void OnAudiogramPointPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (!areAudiogramPointsUpdating)
            {
                IsAudiogramChanged = !Equals(originalAudiogramSource);
            }
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj))
            {
                return false;
            }
            if (ReferenceEquals(this, obj))
            {
                return true;
            }
            // An exact type match is required, so a derived instance never equals a base one, and
            // the reverse also holds.
            if (obj.GetType() != GetType())
            {
                return false;
            }

            return Equals((AudiogramSourceBase)obj);
        }

        public bool Equals(AudiogramSourceBase other)
        {
            if (ReferenceEquals(null, other))
            {
                return false;
            }
            var isEquals = ModuleId == other.ModuleId &&
                           string.Equals(Id, other.Id) &&
                           ModificationDate.Equals(other.ModificationDate);

            // Once a set differs, isEquals stays false and the && skips the remaining EqualsTo
            // calls. Only the types in this instance's AudiogramTypes are compared.
            Audiogram.Sides.ForEach(side =>
                                    {
                                        AudiogramTypes.ForEach(type =>
                                           {
                                               isEquals = isEquals && Audiogram[side][type].EqualsTo(other.Audiogram[side][type]);
                                           });
                                    });
            return isEquals;
        }

        public override int GetHashCode()
        {
            // The audiogram points are left out, so two sources that Equals treats as equal always
            // share a hash code.
            return (((ModuleId.GetHashCode() * 397) ^ (Id != null ? Id.GetHashCode() : 0)) * 397) ^ ModificationDate.GetHashCode();
        }
    }
}
