/*
 * Backs the organizer view: it builds one command per organizer step from OrganizerChangedEvent,
 * marks the current step checked and preferred from NavigationChangedEvent, and sets IsEnabled
 * from the active view's busy state. Initialize replays the navigation control's current layout
 * and position through the same handlers, so a view model created after those events still shows
 * them. Subscriptions are added and removed in matching pairs through the base class hooks. The
 * nested OrganizerCommand wraps each step's command and can pin its availability to true.
 */
using System;
using System.Linq;
using System.Windows.Input;
// using Phoenix.CoreContracts.Infrastructure.Services;
using Prism.Regions;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.ApplicationService.LoggingService;

namespace Galmeria.Phoenix.GenieViews.Organizer
{
    [Export(typeof(OrganizerViewModel), IsSingleton = false)]
    public class OrganizerViewModel : PhoenixViewModelBase, IRegionMemberLifetime, ICanBlockUserInteraction, ILoggable
    {
        private readonly Lazy<INavigationControl> navigationControl;
        private readonly Lazy<IViewController> viewController;
        public bool IsEnabled
        {
            get { return GetBackingValue<bool>("IsEnabled"); }
            set { SetBackingValue<bool>(value, "IsEnabled"); }
        }

        public ILogging Logging { get { return logging?.Value; } }
        private readonly Lazy<ILogging<OrganizerViewModel>> logging;

        /// <summary>
        /// Stays true until the first NavigationChangedEvent is handled; that first pass calls
        /// Invalidate on every OrganizerCommand present at that moment.
        /// </summary>
        private bool firstOrganizerChange = true;

        /// <summary>
        /// Through Prism's IRegionMemberLifetime this keeps the view in its region when it is
        /// deactivated.
        /// </summary>
        public bool KeepAlive { get; } = true;

        [ImportingConstructor]
        public OrganizerViewModel(Lazy<INavigationControl> navigationControl, IViewModelSupport viewModelSupport, Lazy<IViewController> viewController,
            [Instance(IsOptional = true)] Lazy<ILogging<OrganizerViewModel>> logging = null) :
            base(viewModelSupport)
        {
            this.logging = logging;
            this.navigationControl = navigationControl;
            this.viewController = viewController;
            this.IsInteractive = true;

        }
        
        public override void Initialize()
        {
            base.Initialize();

            var navigationControl = this.navigationControl.Value;

            // The layout is replayed only when steps exist. The position is replayed only when
            // step, task group and task are all set, so a partial position is skipped.
            if (navigationControl.OrganizerSteps != null)
            {
                this.OnNewOrganizerLayout(new OrganizerChangedEvent
                {
                    Steps = navigationControl.OrganizerSteps
                });
                if (navigationControl.OrganizerStep != null && navigationControl.TaskGroup != null && navigationControl.Task != null)
                {
                    this.OnNavigationChanged(new NavigationChangedEvent
                    {
                        OrganizerStep = navigationControl.OrganizerStep,
                        TaskGroup = navigationControl.TaskGroup,
                        Task = navigationControl.Task
                    });
                }
            }
            // Starts enabled only if the active view is not busy; OnIsActiveViewBusyChangedEvent
            // keeps this current afterwards.
            IsEnabled = !viewController.Value.IsActiveViewBusy();
        }

        protected override void SubscribeToEvents()
        {
            base.SubscribeToEvents();
            this.SubscribeToEvent<OrganizerChangedEvent>(this.OnNewOrganizerLayout);
            this.SubscribeToEvent<NavigationChangedEvent>(this.OnNavigationChanged);
            this.SubscribeToEvent<AfterNewViewActivated>(this.OnNewViewActivated);
            this.SubscribeToEvent<IsActiveViewBusyChangedEvent>(this.OnIsActiveViewBusyChangedEvent);
        }



        protected override void UnsubscribeFromEvents()
        {
            base.UnsubscribeFromEvents();
            this.UnsubscribeFromEvent<OrganizerChangedEvent>(this.OnNewOrganizerLayout);
            this.UnsubscribeFromEvent<NavigationChangedEvent>(this.OnNavigationChanged);
            this.UnsubscribeFromEvent<AfterNewViewActivated>(this.OnNewViewActivated);
            this.UnsubscribeFromEvent<IsActiveViewBusyChangedEvent>(this.OnIsActiveViewBusyChangedEvent);
        }

        private void OnNewOrganizerLayout(OrganizerChangedEvent e)
        {
            // The checked Id is read before Reset so it survives the rebuild: if step "B" was
            // checked and the new layout still has "B", its new command starts checked; if not, no
            // command is checked.
            var checkedId = this.Commands.FirstOrDefault(x => x.IsChecked)?.Id;
            this.Commands.Reset(e.Steps.Select(step =>
            {
                var innerCommand = this.GetCommand(step.CommandKey);
                return new OrganizerCommand(() =>
                {
                    typeof(OrganizerViewModel).Logger().Debug("Executing " + step.CommandKey + " command");
                    // Logs the step change from the currently preferred command's Id to the new
                    // step key; nothing is logged when PerformanceAreasLogging is null.
                    LoggingExtensions.PerformanceAreasLogging?.OnChangingStep(Commands.SingleOrDefault(c => c.IsPreferred)?.Id, step.CommandKey);
                    innerCommand.Execute(null);
                }, innerCommand, step.CommandKey, EvaluateCondition("IsStandalone")){
                       Id = step.Id,
                       LabelKey = step.LabelKey,
                       DescriptionKey = step.DescriptionKey,
                       GraphicKey = step.GraphicKey,
                       IsChecked = step.Id == checkedId
                   };
                
            }));
        }
        private void OnNavigationChanged(NavigationChangedEvent e)
            {
            // Only the first navigation calls Invalidate, which clears forceAvailable for good on
            // the commands that exist then; commands built by later layouts keep the value their
            // constructor chose.
            if (firstOrganizerChange)
            {
                firstOrganizerChange = false;
                foreach (var command in Commands.OfType<OrganizerCommand>())
                {
                    // Exactly the commands whose Id equals the new organizer step become checked
                    // and preferred; all others are cleared.
                    command.IsChecked = e.OrganizerStep == command.Id;
                    command.IsPreferred = command.IsChecked;
                    command.Invalidate();
                }
                }
                else
                {
                    foreach (var command in Commands)
                    {
                        command.IsChecked = e.OrganizerStep == command.Id;
                        command.IsPreferred = command.IsChecked;
                        command.Refresh();
                    }
                }

                // Asks WPF to re-query CanExecute on bound commands so the view picks up the new
                // states.
                CommandManager.InvalidateRequerySuggested();
        }

        private void OnNewViewActivated(AfterNewViewActivated e)
         {
            Commands.ForEach(c =>
            {
                //The CommandManager doesn't detect changes in state for different Views
                c.Refresh();
            });
         }

        private void OnIsActiveViewBusyChangedEvent(IsActiveViewBusyChangedEvent e)
        {
            // The value is read again from the view controller rather than taken from the event.
            IsEnabled = !viewController.Value.IsActiveViewBusy();
        }



        public bool IsInteractive
        {
            get
            {
                return GetBackingValue<bool>(nameof(IsInteractive));
            }
            set
            {
                SetBackingValue(value, nameof(IsInteractive));
            }
        }

        /// <summary>
        /// Forces the available state to max, so that we can't ever block it with a busy state.
        /// Also refreshes itself when inner command is changed.
        /// </summary>
        private class OrganizerCommand : UICommand
        {
            /// <summary>
            /// Kept so CanExecuteChanged on it can be observed and so the base delegates can query
            /// it.
            /// </summary>
            private readonly IPhoenixCommand innerCommand;
            private bool forceAvailable = false;

            /// <summary>
            /// The base receives the execute action, a can-execute check that asks the inner
            /// command with a null parameter, and an availability check that asks the inner
            /// command's IsAvailable.
            /// </summary>
            public OrganizerCommand(Action execute, IPhoenixCommand innerCommand, string commandId, bool isStandalone) : base(execute, () => { return innerCommand.CanExecute(null); }, () => { return innerCommand.IsAvailable(); })
            {
                //Counseling should not be able to do any navigation
                if (commandId == "Launch_CounselingTool")
                    forceAvailable = false;
                //step back in Counseling Tool Should be enabled
                else if (commandId == "To_ClientStep")
                    forceAvailable = isStandalone;
                else
                    forceAvailable = true;

                this.innerCommand = innerCommand;
                // WeakEventManager lets the inner command raise events without holding this
                // wrapper alive after Commands is reset.
                System.Windows.WeakEventManager<ICommand, EventArgs>.AddHandler(this.innerCommand, nameof(this.innerCommand.CanExecuteChanged), OnInnerCanExecuteChanged);
            }

            public override void Refresh()
            {
                // Only availability is pinned to true; UpdateCanExecute is still called so the
                // execute state follows the inner command.
                if (forceAvailable)
                {
                    Available = true;
                    UpdateCanExecute();
                }
                else 
                {
                    // Without the override, UICommand's own refresh decides availability.
                    base.Refresh();
                }

            }

            /// <summary>
            /// One-way: no code path sets forceAvailable back to true, so afterwards every Refresh
            /// goes through base.Refresh.
            /// </summary>
            public void Invalidate()
            {
                forceAvailable = false;
                Refresh();
            }

            /// <summary>
            /// Any change in the inner command's can-execute state refreshes this wrapper, applying
            /// the same forced or base rule.
            /// </summary>
            private void OnInnerCanExecuteChanged(object sender, EventArgs e)
            {
            
                Refresh();
            }
        }


    }
}
