/*
 * Base class for view-model objects that know whether they have been edited since the last reset.
 * Subclasses send property setters through SetPropertyWithImpactOnDirty and register child lists
 * with TrackCollection. Both hook into the children's IsDirty notifications, so a change deep in
 * the tree re-raises IsDirty on each ancestor. Dirty flags are set only while IsTrackingChanges is
 * true, and that switch is pushed down to tracked EditableObject children, including ones assigned
 * or added later.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Runtime.CompilerServices;

using ReactiveUI;

using Syrora.SoundStudio.Observables;

namespace Syrora.SoundStudio.Data.Observables
{
    public abstract class EditableObject : ReactiveObject, IDirtyTracking
    {
        #region Fields

        /// <summary>
        /// Keyed by property name; holds the current child value and its IsDirty subscription,
        /// replaced whenever that property is set again.
        /// </summary>
        private readonly Dictionary<string, TrackedProperty> trackedProperties;
        /// <summary>
        /// Lists registered through TrackCollection; their items are read on each access, so later
        /// additions count towards IsDirty.
        /// </summary>
        private readonly List<IEnumerable> trackedCollections;
        private bool isThisInstanceDirty;

        private bool isTrackingChanges;

        #endregion

        #region Constructors

        protected EditableObject()
        {
            trackedProperties = new Dictionary<string, TrackedProperty>();
            trackedCollections = new List<IEnumerable>();
        }

        #endregion

        #region Public properties

        public bool IsThisInstanceDirty
        {
            get { return isThisInstanceDirty; }
            set
            {
                if (isThisInstanceDirty == value)
                {
                    return;
                }

                // Setting the flag is ignored while tracking is off, so setters run during
                // construction or loading leave the object clean; clearing is always allowed.
                if (value && !IsTrackingChanges)
                {
                    return;
                }

                isThisInstanceDirty = value;
                this.RaisePropertyChanged(nameof(IsThisInstanceDirty));
                this.RaisePropertyChanged(nameof(IsDirty));
            }
        }
        
        /// <summary>
        /// Recomputed on each read: true if this object, any tracked property value or any tracked
        /// collection item reports dirty, recursing through nested objects.
        /// </summary>
        public bool IsDirty => IsThisInstanceDirty || AllTrackedChildren.Any(x => x?.IsDirty ?? false);

        public bool IsTrackingChanges
        {
            get { return isTrackingChanges; }
            set
            {
                this.RaiseAndSetIfChanged(ref isTrackingChanges, value);

                // The loop runs even when the value did not change, so every current child is
                // forced to the same tracking state.
                foreach (var child in AllTrackedChildren.OfType<EditableObject>())
                {
                    child.IsTrackingChanges = value;
                }
            }
        }

        #endregion

        private IEnumerable<IDirtyTracking> AllTrackedChildren
        {
            get
            {
                // Only IDirtyTracking values are stored as property values, and OfType drops null
                // and non-tracking collection items.
                return trackedProperties.Values.Select(p => p.Value)
                                        .Concat(trackedCollections
                                        .SelectMany(c => c.OfType<IDirtyTracking>()));
            }
        }

        public virtual void ResetIsDirty()
        {
            IsThisInstanceDirty = false;

            foreach (var child in AllTrackedChildren)
            {
                child?.ResetIsDirty();
            }
        }

        protected void RaisePropertyChangedAndSetDirty([CallerMemberName] string propertyName = null)
        {
            if (IsTrackingChanges)
            {
                IsThisInstanceDirty = true;
            }

            this.RaisePropertyChanged(propertyName);
        }

        protected void SetPropertyWithImpactOnDirty<T>(ref T field, T newValue, [CallerMemberName] string propertyName = null)
        {
            if (propertyName == null)
            {
                throw new ArgumentNullException(nameof(propertyName));
            }

            // Only two nulls count as no change; any other assignment goes on and marks the object
            // dirty while tracking. This includes the same non-null reference and any value type,
            // even an equal one.
            if (field == null && newValue == null)
            {
                return;
            }

            // Drops the subscription to the previous child first, so an old value stops forwarding
            // IsDirty to this object.
            if (trackedProperties.ContainsKey(propertyName))
            {
                trackedProperties[propertyName].Subscription.Dispose();
                trackedProperties.Remove(propertyName);
            }

            this.RaisePropertyChanging(propertyName);

            field = newValue;

            if (field is IDirtyTracking)
            {
                var tracked = field as IDirtyTracking;

                // A newly assigned child inherits this object's tracking state, so its edits are
                // recorded only if edits here are.
                if (field is EditableObject)
                {
                    (field as EditableObject).IsTrackingChanges = IsTrackingChanges;
                }

                // Forwards only the child's IsDirty changes. The handler receives this object as
                // that instead of capturing it, and the static method re-raises IsDirty on the
                // owner.
                trackedProperties[propertyName] = new TrackedProperty(
                    tracked,
                    Observable.FromEvent<PropertyChangedEventHandler, PropertyChangedEventArgs>(
                        handler => (sender, e) => handler(e),
                        handler => tracked.PropertyChanged += handler,
                        handler => tracked.PropertyChanged -= handler)
                    .Where(ea => ea.PropertyName == "IsDirty")
                    .SubscribeWeakly(
                        this,
                        (that, args) => RaiseIsDirtyPropertyChanged(that, args)));
            }

            RaisePropertyChangedAndSetDirty(propertyName);
        }

        protected void TrackCollection<T>(IReactiveList<T> collection)
        {
            // Each list may be registered once; a second call would double the subscriptions.
            if (trackedCollections.Contains(collection))
            {
                throw new InvalidOperationException("TrackCollection called a second time for the same collection");
            }

            trackedCollections.Add(collection);

            // Needed so ItemChanged reports property changes of the items in the list.
            collection.ChangeTrackingEnabled = true;

            collection.ItemChanged.Where(ea => ea.PropertyName == "IsDirty").Subscribe(_ => this.RaisePropertyChanged(nameof(IsDirty)));

            // Any change to the list marks this object dirty if tracking and raises IsDirty. It
            // also hands new items the current tracking state.
            collection.Changed.Subscribe(args =>
            {
                IsThisInstanceDirty = true;
                this.RaisePropertyChanged(nameof(IsDirty));

                if (args.NewItems != null)
                {
                    foreach (var obj in args.NewItems.OfType<EditableObject>())
                    {
                        obj.IsTrackingChanges = IsTrackingChanges;
                    }
                }
            });
        }

        private static void RaiseIsDirtyPropertyChanged(EditableObject that, PropertyChangedEventArgs args)
        {
            that.RaisePropertyChanged(nameof(IsDirty));
        }

        private struct TrackedProperty
        {
            public TrackedProperty(IDirtyTracking value, IDisposable subscription)
            {
                Value = value;
                Subscription = subscription;
            }

            public IDisposable Subscription { get; }
            public IDirtyTracking Value { get; }
        }
    }
}
