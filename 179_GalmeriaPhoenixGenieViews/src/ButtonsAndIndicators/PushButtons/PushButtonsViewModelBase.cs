/*
 * Base view model for a push-button tab that loads the push-button trimmers for a session and
 * hands them to the tab's commands and overviews. Update(sessionId) first marks which sides have
 * an instrument or a CROS selection. It then gathers trimmer paths under three roots, keeps those
 * whose trimmer name a subclass lists, fetches the trimmers and passes them to the
 * Update(Trimmer[]) hook. The same trimmers then go to every registered command group and every
 * overview, and finally the binaural header flag is recomputed. Subclasses register command groups
 * through AddButtonsCommand, supply the two name lists, and can use AreTrimmersAffected to check
 * whether changed paths touch these trimmers.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.TrimmerManager;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.GenieViews.ButtonsAndIndicators.PushButtons
{
    public abstract class PushButtonsViewModelBase : PhoenixViewModelBase, IContentAware
    {
        private readonly Lazy<ISelectionSupport> selectionSupport;
        private readonly Lazy<ICROSSupport> crosSupport;

        protected Lazy<ITrimmerManager> TrimmerManager { get; }
        protected Lazy<IFittingSupport> FittingSupport { get; }
        protected Lazy<IPhoenixStringResolver> StringResolver { get; }

        [LanguageChangeAware]
        public virtual string TabLabel => StringResolver.Value.GetString("String.PushButtons.Tab.Label");

        public UICollection<List<PushButtonsCommands>> ButtonsControls { get; }

        public UICollection<LocalControlsOverview> ButtonsOverviews { get; }

        public ObservableSideable<bool> IsSideAvailable { get; set; }

        public bool ShowBinauralCoordinationHeader
        {
            get { return GetBackingValue<bool>(nameof(ShowBinauralCoordinationHeader)); }
            set { SetBackingValue(value, nameof(ShowBinauralCoordinationHeader)); }
        }

        public HierarchicalUICommand ChangePushButtonUseCaseCommand { get; set; }

        public PushButtonUseCase PushButtonContext { get; set; }

        /// <summary>
        /// Starts true, so the view counts as enabled until a subclass sets it otherwise.
        /// </summary>
        private bool isEnabled = true;

        protected PushButtonsViewModelBase(IViewModelSupport viewModelSupport, Lazy<ITrimmerManager> trimmerManager, Lazy<IFittingSupport> fittingSupport, Lazy<ISelectionSupport> selectionSupport
            , Lazy<ICROSSupport> crosSupport)
            : base(viewModelSupport)
        {
            this.selectionSupport = selectionSupport;
            this.crosSupport = crosSupport;
            StringResolver = viewModelSupport.StringResolver;
            TrimmerManager = trimmerManager;
            FittingSupport = fittingSupport;

            ButtonsControls = new UICollection<List<PushButtonsCommands>>();
            ButtonsOverviews = new UICollection<LocalControlsOverview>();

            IsSideAvailable = new ObservableSideable<bool>();
        }

        /// <summary>
        /// Subclasses may override this; by default it shows the tab only when the named condition
        /// evaluates to true.
        /// </summary>
        public virtual bool HasContentToShow => EvaluateCondition("IsVisualButtonsAndTapsAvailable");

        public event EventHandler IsEnabledChanged;

        public bool IsEnabled
        {
            get { return isEnabled; }
            protected set
            {
                // Listeners are notified only on a real change, so setting the same value twice
                // raises neither PropertyChanged nor IsEnabledChanged.
                if (isEnabled != value)
                {
                    isEnabled = value;
                    RaisePropertyChanged(nameof(IsEnabled));
                    IsEnabledChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        protected void Update(string sessionId)
        {
            // A side counts as available if it has an instrument or if CROS is selected on that
            // side in this session, so a CROS-only side still shows its controls.
            IsSideAvailable.Left = selectionSupport.Value.HasLeftInstrument || crosSupport.Value.IsCrosSelected(StrictSide.Left, sessionId);
            IsSideAvailable.Right = selectionSupport.Value.HasRightInstrument || crosSupport.Value.IsCrosSelected(StrictSide.Right, sessionId);

            var sidePath = TrimmerPath.Create(SystemPart.Local, null, "LocalControl");
            var binauralPath = TrimmerPath.CreateBinaural(SystemPart.Hp, "Binaural");
            var enduserSettingPath = TrimmerPath.Create(SystemPart.Local, null, "EndUserSettings");
            // Paths from all three roots are merged and then filtered only by their trimmer-name
            // segment, so a path from any root passes if its name is in either list.
            var trimmerPaths = TrimmerManager.Value.QueryTrimmerPaths(sessionId, sidePath)
                .Concat(TrimmerManager.Value.QueryTrimmerPaths(sessionId, binauralPath))
                .Concat(TrimmerManager.Value.QueryTrimmerPaths(sessionId, enduserSettingPath))
                .Where(path => SwitchUnitTrimmerNames.Contains(TrimmerPath.GetPart(path, TrimmerPathKey.TrimmerName))
                || BinauralUnitTrimmerNames.Contains(TrimmerPath.GetPart(path, TrimmerPathKey.TrimmerName)));

            var switchUnit = TrimmerManager.Value.GetTrimmers(sessionId, trimmerPaths.ToArray());
            // Returning early leaves command groups, overviews and the binaural header in their
            // previous state, although IsSideAvailable has already been updated above.
            if (switchUnit.Length == 0)
            {
                this.Logger().Warn("No trimmers related to pushbuttons found");
                return;
            }
            // The subclass hook sees the trimmers before the command groups and overviews are
            // updated.
            Update(switchUnit);

            // Set up the button controls
            foreach (var buttonsCommand in ButtonsControls)
            {
                buttonsCommand.ForEach(bc => bc.Update(switchUnit));

                // Availability is pooled per group: if only the first of two commands has its left
                // side available, both commands get IsCommandAvailable.Left set to true.
                var isAnyAvailable = new ObservableSideable<bool>
                {
                    Left = buttonsCommand.Any(c => c.Left.IsAvailable()),
                    Right = buttonsCommand.Any(c => c.Right.IsAvailable())
                };
                buttonsCommand.ForEach(bc =>
                {
                    bc.IsCommandAvailable.Left = isAnyAvailable.Left;
                    bc.IsCommandAvailable.Right = isAnyAvailable.Right;
                });
            }

            // Set up the textual overviews
            foreach (var buttonsOverview in ButtonsOverviews)
            {
                buttonsOverview.Update(switchUnit);
                ArrangeDescriptionsWithEmptyStringsLast(buttonsOverview);
            }

            // This runs after the commands have been updated, so the header follows their current
            // NeedsBinauralCoordinationHeader values.
            UpdateBinauralCoordinationAvailability();
        }

        protected virtual void UpdateBinauralCoordinationAvailability()
        {
            ShowBinauralCoordinationHeader = ButtonsControls.Any(b => b.Any(c => c.NeedsBinauralCoordinationHeader));
        }

        protected virtual void Update(Trimmer[] trimmers)
        {
        }

        protected abstract IEnumerable<string> SwitchUnitTrimmerNames { get; }

        protected abstract IEnumerable<string> BinauralUnitTrimmerNames { get; }

        /// <summary>
        /// Each call adds one group, and Update treats the commands in that group as a unit for
        /// side availability.
        /// </summary>
        protected void AddButtonsCommand(params PushButtonsCommands[] commands)
        {
            ButtonsControls.Add(commands.ToList());
        }

        protected bool AreTrimmersAffected(string[] trimmerPaths)
        {
            // A null or empty array returns false without looking at the name lists.
            if (trimmerPaths == null || !trimmerPaths.Any())
            {
                return false;
            }

            var trimmerNames = SwitchUnitTrimmerNames.Union(BinauralUnitTrimmerNames);

            // Returns true as soon as one path's trimmer-name segment appears in either name list.
            return trimmerPaths.Select(trimmerPath => TrimmerPath.GetPart(trimmerPath, TrimmerPathKey.TrimmerName))
                               .Any(name => trimmerNames.Contains(name));
        }

        // Moves "descriptions" having an empty string as label to the end, so the empty space comes on the right side
        internal void ArrangeDescriptionsWithEmptyStringsLast(LocalControlsOverview buttonsOverview)
        {
            foreach (var side in buttonsOverview.Sides)
            {
                // Any side other than Left reads the Right data.
                var orderingData = side == StrictSide.Left ? buttonsOverview.Left : buttonsOverview.Right;
                // A missing side, or one with zero or one item, has nothing to reorder.
                if (orderingData is null || orderingData.Items.Count <= 1)
                {
                    continue;
                }

                // The loop runs once per original item, and each pass moves the first item to the
                // end if it has no description. For example, [empty, A, B] becomes [A, B, empty],
                // and after that the head has a description, so the remaining passes change
                // nothing. If every item is empty, the count of rotations equals the count of
                // items and the order ends up unchanged.
                int maxIters = orderingData.Items.Count;
                for (int i = 0; i < maxIters; i++)
                {
                    var firstlyAdded = orderingData.Items.First();
                    // A null Description counts as empty, and so does one whose ToString returns
                    // an empty string.
                    if (string.IsNullOrEmpty(firstlyAdded.Description?.ToString()))
                    {
                        orderingData.Items.Reset(orderingData.Items.Skip(1).Append(firstlyAdded));
                    }
                }
            }
        }
    }
}
