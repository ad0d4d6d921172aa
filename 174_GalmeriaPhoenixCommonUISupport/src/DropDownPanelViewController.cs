/*
 * Holds two independent pieces: a singleton controller that expands, collapses and toggles a
 * drop-down panel and tracks which named view it shows, and a point collection that clamps values
 * and reports changes. Every expand, collapse or toggle request goes through
 * ProcessChangeStateAction. While a state change is publishing its events, new requests are handed
 * to the action queue, and that queue is processed once the change finishes. The commands
 * registered in Initialize, and the close-dialog subscription, reach these methods through the
 * base Invoke at Normal dispatcher priority. The collection keeps points inserted by frequency,
 * clamps values to Min..Max, and raises CollectionChanged with before and after snapshots.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Threading;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.CommonUI.NotificationCenter;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.CommonUI.Support
{
    /// <summary>
    /// Exported as one shared instance under both interfaces. The Lazy dependencies are resolved
    /// only on their first .Value access, not at construction.
    /// </summary>
    [Export(new[] { typeof(IDropDownPanelViewController), typeof(IPhoenixModule) }, IsSingleton = true)]
    public class DropDownPanelViewController : Module, IDropDownPanelViewController
    {
        private readonly Lazy<IViewController> viewController;
        private readonly Lazy<IActiveViewProvider> activeViewProvider;
        private readonly Lazy<ISelectionSupport> selectionSupport;
        private readonly Lazy<INotificationTokensProvider> notificationTokensProvider;
        private readonly Lazy<INotificationService> notificationService;
        private readonly IDropDownPanelActionQueue actionQueue;

        // True only inside ChangeStateOfDropDownPanel, between publishing the changing event and
        // the changed event. While it is set, requests made by event handlers are queued instead
        // of re-entering the state change.
        private bool isPanelStateChanging;

        [ImportingConstructor]
        public DropDownPanelViewController(
            Lazy<IViewController> viewController,
            Lazy<IActiveViewProvider> activeViewProvider,
            Lazy<ISelectionSupport> selectionSupport,
            Lazy<INotificationTokensProvider> notificationTokensProvider,
            Lazy<INotificationService> notificationService,
            IDropDownPanelActionQueue dropDownPanelActionQueue,
            IModuleSupport moduleSupport)
            : base(moduleSupport)
        {
            this.viewController = viewController;
            this.activeViewProvider = activeViewProvider;
            this.selectionSupport = selectionSupport;
            this.notificationTokensProvider = notificationTokensProvider;
            this.notificationService = notificationService;
            this.actionQueue = dropDownPanelActionQueue;
        }

        public override void Initialize()
        {
            // The expand command can execute only when the selection has any instrument, while the
            // collapse command can always execute.
            var expandDropDownPanelCommand = new PhoenixCommand(_ => this.ExecuteExpandDropDownPanel(), _ => this.selectionSupport.Value.HasAnyInstrument)
            {
                Id = "ExpandDropDownPanel"
            };

            var collapseDropDownPanelCommand = new PhoenixCommand(_ => this.ExecuteCollapseDropDownPanel(), _ => true)
            {
                Id = "CollapseDropDownPanel"
            };

            this.RegisterCommand(expandDropDownPanelCommand);
            this.RegisterCommand(collapseDropDownPanelCommand);

            // The acoustics panel in the drop-down asks for it to be closed once its receiver-change prompts are answered.
            this.SubscribeToEvent<CloseDialogEvent>(_ => this.ExecuteCollapseDropDownPanel());
        }

        // Null whenever no named view is active, for example after ShowDefaultView or CloseView.
        public string ActiveViewName { get; private set; }

        public void ActivateView(string viewName)
        {
            this.ActivateViewImpl(viewName, null);
        }

        public void ActivateView(string viewName, object state)
        {
            this.ActivateViewImpl(viewName, state);
        }

        // The default-view event is published even if the expand was queued or vetoed by an
        // overlay, so listeners may receive it while the panel is still collapsed.
        public void ShowDefaultView()
        {
            if (this.ActiveViewName != null)
            {
                this.viewController.Value.CloseView(this.ActiveViewName);
                this.ActiveViewName = null;
            }

            if (!this.IsDropDownPanelExpanded)
            {
                this.ExpandDropDownPanel();
            }

            this.NotifyDefaultViewDisplayed();
        }

        public void CloseView()
        {
            if (this.ActiveViewName != null)
            {
                // Only the price-point notification is closed, and only while a named view is
                // open.
                this.CloseNotificationsIfOpened(new[]
                    { this.notificationTokensProvider.Value.PricePointChangeMissingInstrumentToken });

                this.viewController.Value.CloseView(this.ActiveViewName);
                this.ActiveViewName = null;
            }
        }

        public bool IsDropDownPanelExpanded { get; private set; }

        public void ExpandDropDownPanel()
        {
            Action changeStateAction = () =>
            {
                ChangeStateOfDropDownPanel(true);
            };
            this.ProcessChangeStateAction(changeStateAction);
        }

        // The name is recorded only after the view controller returns, so if ActivateView throws,
        // ActiveViewName keeps its previous value.
        private void ActivateViewImpl(string viewName, object state)
        {
            if (viewName == null)
            {
                throw new ArgumentNullException(nameof(viewName));
            }

            this.viewController.Value.ActivateView(viewName, null, state);
            this.ActiveViewName = viewName;
        }

        // Expanding is vetoed by the overlay check, and requesting the current state does nothing.
        // The order matters: the changing event carries the new state, the property is then set,
        // and the changed event reads the property. The flag is cleared before the queue is
        // processed, so anything the queue runs through ProcessChangeStateAction executes directly
        // instead of being queued again.
        private void ChangeStateOfDropDownPanel(bool isExpanded)
        {
            if (isExpanded && !this.IsOverlayViewAllowsToExpand())
            {
                return;
            }

            if (isExpanded != this.IsDropDownPanelExpanded)
            {
                this.isPanelStateChanging = true;

                this.NotifyDropDownPanelStateChanging(isExpanded);

                this.IsDropDownPanelExpanded = isExpanded;

                this.NotifyDropDownPanelStateChanged();

                this.isPanelStateChanging = false;

                this.actionQueue.ProcessQueuedActions();
            }
        }

        // Looks at the active view in either overlay region. If there is no such view, or its view
        // model is not an IOverlayableViewModel, expanding is allowed; otherwise
        // AllowToShowDropDownPanel decides.
        private bool IsOverlayViewAllowsToExpand()
        {
            var currentActiveOverlayRegion = this.activeViewProvider.Value.GetActiveViewByRegions(new[] { "OverlayRegion", "ExclusiveOverlayRegion" });
            var overlayableActiveViewModel = currentActiveOverlayRegion?.ViewModel as IOverlayableViewModel;
            var result = overlayableActiveViewModel == null || overlayableActiveViewModel.AllowToShowDropDownPanel;
            return result;
        }

        // The expanded check is done when the action runs, which may be after a queued delay, not
        // at the moment of the request.
        public void CollapseDropDownPanel()
        {
            Action changeStateAction = () =>
            {
                if (this.IsDropDownPanelExpanded)
                {
                    this.ChangeStateOfDropDownPanel(false);
                }
            };
            this.ProcessChangeStateAction(changeStateAction);
        }

        // A null array is ignored, and each token is closed only if its notification is currently
        // open.
        private void CloseNotificationsIfOpened(Guid[] notificationTokens)
        {
            if (notificationTokens != null)
            {
                notificationTokens.ForEach(token =>
                {
                    if (this.notificationService.Value.IsNotificationOpened(token))
                    {
                        this.notificationService.Value.CloseNotifications(token);
                    }
                });
            }
        }

        // The direction is computed when the action runs. For example, a toggle queued while the
        // panel is changing from collapsed to expanded runs after the expand has finished, so it
        // collapses the panel.
        public void ToggleDropDownPanel()
        {
            Action toggleDropDownPanelAction = () =>
            {
                var expandDropDownPanel = !this.IsDropDownPanelExpanded;

                this.ChangeStateOfDropDownPanel(expandDropDownPanel);
            };
            this.ProcessChangeStateAction(toggleDropDownPanelAction);
        }

        // The default-view event is requested whenever no named view is active, whether or not the
        // expand actually took effect.
        private void ExecuteExpandDropDownPanel()
        {
            Invoke(this.ExpandDropDownPanel, DispatcherPriority.Normal);

            if (this.ActiveViewName == null)
            {
                Invoke(this.NotifyDefaultViewDisplayed, DispatcherPriority.Normal);
            }
        }

        private void ExecuteCollapseDropDownPanel()
        {
            Invoke(this.CollapseDropDownPanel, DispatcherPriority.Normal);
        }

        private void NotifyDropDownPanelStateChanged()
        {
            PublishEvent(new DropDownPanelStateChangedEvent
            {
                IsDropDownPanelExpanded = this.IsDropDownPanelExpanded
            });
        }

        private void NotifyDropDownPanelStateChanging(bool newState)
        {
            PublishEvent(new DropDownPanelStateChangingEvent
            {
                NewExpandedState = newState,
            });
        }

        private void NotifyDefaultViewDisplayed()
        {
            PublishEvent(new DropDownPanelDefaultViewDisplayedEvent());
        }

        // Either runs the action right away or defers it to the queue, depending on whether a
        // state change is in progress.
        private void ProcessChangeStateAction(Action action)
        {
            if (this.isPanelStateChanging)
            {
                this.actionQueue.EnqueueAction(action);
            }
            else
            {
                action.Invoke();
            }
        }
    }

    public class AudiologicalPointCollection : IEnumerable<AudiologicalPoint>
    {
        /// <summary>
        /// Bounds used to clamp values in AddPoint and UpdatePoint as Math.Max(Min, Math.Min(Max,
        /// value)). With Min 0 and Max 120, a value of 130 becomes 120 and -10 becomes 0. Reset
        /// does not clamp.
        /// </summary>
        public double Min { get; set; }
        public double Max { get; set; }

        /// <summary>
        /// The Select is deferred, so the points are copied again on each enumeration and reflect
        /// the contents at that moment.
        /// </summary>
        public IEnumerable<AudiologicalPoint> Clone()
        {
            var clone = this.internalData.Select(point => new AudiologicalPoint
            {
                Frequency = point.Frequency,
                Value = point.Value
            });
            return clone;
        }

        /// <summary>
        /// The comparison ignores order because both sides are copied and sorted by frequency, and
        /// points are then matched with AudiologicalPoint's own Equals. The reference shortcut hits
        /// only when other is the internal collection itself.
        /// </summary>
        public bool EqualsTo(IEnumerable<AudiologicalPoint> other)
        {
            if (other == null)
            {
                return false;
            }
            
            if (ReferenceEquals(this.internalData, other))
            {
                return true;
            }
            
            var ownPoints = this.internalData.ToList();
            ownPoints.Sort((point1, point2) => point1.Frequency.CompareTo(point2.Frequency));
            var otherPoints = other.ToList();
            otherPoints.Sort((point1, point2) => point1.Frequency.CompareTo(point2.Frequency));
            return ownPoints.SequenceEqual(otherPoints);
        }

        /// <summary>
        /// Initialized with an empty handler, so raising the event with no subscribers does not
        /// throw.
        /// </summary>
        public event EventHandler<AudiologicalPointCollectionChangedEventArgs> CollectionChanged =
            (_, _) => { };

        /// <summary>
        /// A match within double.Epsilon is effectively exact equality of frequencies. First throws
        /// InvalidOperationException when no point matches.
        /// </summary>
        public AudiologicalPoint GetPoint(double frequency)
        {
            var point = this.internalData.First(point => Math.Abs(point.Frequency - frequency) < double.Epsilon);
            return point;
        }

        public bool ContainsPoint(double frequency)
        {
            var result = this.internalData.Any(point => Math.Abs(point.Frequency - frequency) < double.Epsilon);
            return result;
        }

        /// <summary>
        /// Throws if the frequency is absent. The value is changed only when it differs from the
        /// stored one, it is stored clamped, and no CollectionChanged is raised.
        /// </summary>
        public void UpdatePoint(double frequency, double value)
        {
            var point = this.internalData.First(p => Math.Abs(p.Frequency - frequency) < double.Epsilon);
            if (point != null && Math.Abs(point.Value - value) > double.Epsilon)
            {
                point.Value = Math.Max(this.Min, Math.Min(this.Max, value));
            }
        }

        /// <summary>
        /// Inserts right after the last point with a lower frequency, so ascending order is kept.
        /// For frequencies 250, 1000, 4000, adding 2000 finds 1000 at index 1 and inserts at 2. An
        /// equal frequency goes before the existing point and is not rejected.
        /// </summary>
        public void AddPoint(double frequency, double value)
        {
            var oldPoints = this.internalData.ToList();

            int position = 0;
            var lastGoodPoint = this.internalData.LastOrDefault(point => point.Frequency < frequency);
            if (lastGoodPoint != null)
            {
                position = this.internalData.IndexOf(lastGoodPoint) + 1;
            }

            this.internalData.Insert(position,
                new AudiologicalPoint
                {
                    Frequency = frequency,
                    Value = Math.Max(this.Min, Math.Min(this.Max, value))
                });

            var newPoints = this.internalData.ToList();

            this.CollectionChanged(this, new AudiologicalPointCollectionChangedEventArgs(oldPoints, newPoints));
        }

        /// <summary>
        /// Throws InvalidOperationException if no point has this frequency, and in that case no
        /// event is raised.
        /// </summary>
        public void RemovePoint(double frequency)
        {
            var oldPoints = this.internalData.ToList();

            this.internalData.Remove(this.internalData.First(point =>
                Math.Abs(point.Frequency - frequency) < double.Epsilon));

            var newPoints = this.internalData.ToList();

            this.CollectionChanged(this, new AudiologicalPointCollectionChangedEventArgs(oldPoints, newPoints));
        }

        /// <summary>
        /// The incoming points are neither clamped nor sorted by this method.
        /// </summary>
        public void Reset(IEnumerable<AudiologicalPoint> points)
        {
            var oldPoints = this.internalData.ToList();

            this.internalData.Reset(points);

            var newPoints = this.internalData.ToList();

            this.CollectionChanged(this, new AudiologicalPointCollectionChangedEventArgs(oldPoints, newPoints));
        }

        public void Clear()
        {
            var oldPoints = this.internalData.ToList();

            this.internalData.Clear();

            var newPoints = this.internalData.ToList();

            this.CollectionChanged(this, new AudiologicalPointCollectionChangedEventArgs(oldPoints, newPoints));
        }

        public IEnumerator<AudiologicalPoint> GetEnumerator()
        {
            return this.internalData.GetEnumerator();
        }

        private readonly UICollection<AudiologicalPoint> internalData = new UICollection<AudiologicalPoint>();

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    /// <summary>
    /// Carries the list snapshots taken before and after a change, so handlers can compare whole
    /// contents.
    /// </summary>
    public class AudiologicalPointCollectionChangedEventArgs : EventArgs
    {
        public AudiologicalPointCollectionChangedEventArgs(IList<AudiologicalPoint> oldItems,
            IList<AudiologicalPoint> newItems)
        {
            this.OldItems = oldItems;
            this.NewItems = newItems;
        }

        public IList<AudiologicalPoint> OldItems { get; }
        public IList<AudiologicalPoint> NewItems { get; }
    }
}
