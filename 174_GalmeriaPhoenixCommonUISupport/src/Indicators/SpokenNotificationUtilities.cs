/*
 * Coordinates tonal and spoken indicator toggles across both sides. SetupUnevenAvailability pairs
 * left and right toggles by Id and tells each side whether its counterpart is available. The
 * command switches a set of indicators to tonal or spoken by executing the matching enable_ or
 * disable_ child option of each one. It records each toggled Path as pending and listens to
 * TrimmerChangedEvent until every pending path has been reported. It then unsubscribes, clears the
 * pending set and calls the finish callback. While changes are pending, IsTogglingActive is true
 * and the default can-execute check is false.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.BusinessLogic.IndicatorDemonstrationManager;
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.CommonUI.Support.Indicators
{
    public static class SpokenNotificationUtilities
    {
        /// <summary>
        /// Returns without change unless both strict sides are present. ToDictionary throws on a
        /// duplicate Id within one side, and any Id unavailable on one side must exist on both
        /// sides, or the lookups below throw.
        /// </summary>
        public static void SetupUnevenAvailability(ObservableSideable<HierarchicalUIData> indicators)
        {
            // Availability when asymmetric controls
            if (indicators.ToSideable.StrictSides().Count() != 2) { return; }

            // Flattens two levels: the side's HierarchicalUIData groups, then the toggle commands
            // inside each group.
            Dictionary<string, IndicatorToggleCommandWithDemo> leftDictionary = indicators[StrictSide.Left].Items
                .OfType<HierarchicalUIData>()
                .SelectMany(i => i.Items.OfType<IndicatorToggleCommandWithDemo>())
                .ToDictionary(it => it.Id);

            Dictionary<string, IndicatorToggleCommandWithDemo> rightDictionary = indicators[StrictSide.Right].Items
                .OfType<HierarchicalUIData>()
                .SelectMany(i => i.Items.OfType<IndicatorToggleCommandWithDemo>())
                .ToDictionary(it => it.Id);

            var forcedUnavailableLeft = leftDictionary.Where(li => !li.Value.IsAvailable).Select(li => li.Key);
            var forcedUnavailableRight = rightDictionary.Where(ri => !ri.Value.IsAvailable).Select(ri => ri.Key);
            // Distinct processes an Id that is unavailable on both sides only once. Example: "X"
            // unavailable on the left and available on the right gives left
            // IsOppositeSideAvailable true and right false. Pairs available on both sides are left
            // unchanged.
            foreach (var key in forcedUnavailableRight.Concat(forcedUnavailableLeft)
                .Distinct())
            {
                var leftToggle = leftDictionary[key];
                var rightToggle = rightDictionary[key];
                leftToggle.IsOppositeSideAvailable = rightToggle.IsAvailable;
                rightToggle.IsOppositeSideAvailable = leftToggle.IsAvailable;
            }
        }
    }

    public class ToggleToTonalOrSpokenNotificationCommand : UICommand
    {
        #region Fields
        private readonly NotificationType targetNotificationType;
        private readonly IndicatorToggleCommandWithDemo[] targetIndicators;
        private readonly SideCouplingData sideCouplingData;
        /// <summary>
        /// Keyed by toggle Path; the value turns true once a TrimmerChangedEvent reports that path.
        /// </summary>
        private readonly ConcurrentDictionary<string, bool> pendingToggleChanges;
        private readonly Action? onTogglingFinished;
        #endregion

        #region Ctor

        public ToggleToTonalOrSpokenNotificationCommand(
            SideCouplingData sideCouplingData,
            IndicatorToggleCommandWithDemo[] targetIndicators,
            NotificationType targetNotificationType,
            Action? beforeCommandExecuted,
            Action? onTogglingFinished,
            Func<bool>? canExecute,
            Func<bool> isAvailable)
            : base(
                  execute: null,
                  canExecute: null,
                  isAvailable: isAvailable,
                  eventAggregator: null)
        {
            this.targetIndicators = targetIndicators;
            this.targetNotificationType = targetNotificationType;
            this.pendingToggleChanges = new ConcurrentDictionary<string, bool>();
            this.sideCouplingData = sideCouplingData;
            this.onTogglingFinished = onTogglingFinished;

            // The base gets no execute or canExecute, so behaviour is registered here as the first
            // action. A caller-supplied canExecute overrides the default check, which allows
            // execution only when nothing is pending.
            RegisterAction(action: new Action(() =>
            {
                beforeCommandExecuted?.Invoke();
                ToggleToNotificationType();
            }),
            canExecute: new Func<bool>(() => canExecute?.Invoke() ?? pendingToggleChanges.IsEmpty),
            ExecutionOrder.FirstAction);
        }
        #endregion Ctor

        #region  Properties
        public bool IsTogglingActive => pendingToggleChanges.Any();
        #endregion  Properties

        #region UIDataItem overrides
        public override void Refresh()
        {
            base.Refresh();

            // With null or empty targets, IsChecked keeps its previous value; a null indicator,
            // SelectedItem or Id counts as not matching.
            if (!targetIndicators.IsNullOrEmpty())
            {
                var targetId = GetTargetStateAsString(targetNotificationType);
                // Example: with target spoken, selections ending "enable_spoken" and
                // "disable_spoken" both end with "spoken", so IsChecked becomes true.
                IsChecked = targetIndicators.All(indicator => indicator?.SelectedItem?.Id?.EndsWith(targetId) == true);
            }
        }

        #endregion

        #region Methods

        private void ToggleToNotificationType()
        {
            var targetId = GetTargetStateAsString(targetNotificationType);
            var targetEnabledLookup = "enable_" + targetId;
            var targetDisabledLookup = "disable_" + targetId;

            // Indicators already on the target type are skipped; grouping by Id puts the left and
            // right instances of one indicator together.
            var indicatorsToBeToggled = targetIndicators
                .Where(toggleIndicator => !toggleIndicator.SelectedItem.Id.EndsWith(targetId))
                .GroupBy(toggle => toggle.Id)
                .ToArray();

            var toggles = new List<(IndicatorToggleCommandWithDemo, bool)>();
            foreach (var g in indicatorsToBeToggled)
            {
                var bothSidesAreSelected = g.Count() == 2;
                // True when every member of the group shares one selected Id, which a one-member
                // group always does.
                var sidesWithDifferentSelection = g.DistinctBy(item => item.SelectedItem.Id).Count() == 1;
                // With coupling on, a two-member group with differing selections toggles both
                // members with forced decoupling, and a group sharing one selection toggles only
                // its first member. With coupling off, every member is toggled normally.
                if (bothSidesAreSelected && sideCouplingData.IsSideCouplingOn && !sidesWithDifferentSelection)
                {
                    toggles.AddRange(g.Select(toggle => (toggle, true)));
                }
                else if (sideCouplingData.IsSideCouplingOn && sidesWithDifferentSelection)
                {
                    toggles.Add((g.First(), false));
                }
                else
                {
                    toggles.AddRange(g.Select(toggle => (toggle, false)));
                }
            }

            if (toggles.IsNullOrEmpty())
            {
                return;
            }

            // Every path is registered before any toggle runs, so the finish check cannot pass
            // while later toggles are still unrecorded.
            foreach ((IndicatorToggleCommandWithDemo toggle, _) in toggles)
            {
                pendingToggleChanges[toggle.Path] = false;
            }

            // The subscription is made before executing, so change events raised by the executions
            // below are caught.
            SubscribeToEvent<Galmeria.Phoenix.Application.BusinessTierFacade.TrimmerChangedEvent>(OnTrimmerChanged, EventThread.UIThread);
            foreach ((IndicatorToggleCommandWithDemo ttci, bool useSideCoupling) in toggles)
            {
                // Keeps the indicator's enable or disable state and changes only its type.
                // Example: "enable_tonal" with target spoken runs the child ending
                // "enable_spoken"; "disable_tonal" runs "disable_spoken". Single throws unless
                // exactly one child matches.
                var toggleName = ttci.SelectedItem.Id.EndsWith("enable_tonal") || ttci.SelectedItem.Id.EndsWith("enable_spoken")
                    ? targetEnabledLookup
                    : targetDisabledLookup;

                var toggle = ttci.Items.Single(i => i.Id.EndsWith(toggleName)) as UICommand;

                if (useSideCoupling)
                {
                    // Side coupling is forced off only for this Execute call and restored right
                    // after it.
                    ttci.ForceDisableSideCoupling = true;
                    toggle.Execute(null);
                    ttci.ForceDisableSideCoupling = false;
                }
                else
                {
                    toggle.Execute(null);
                }
            }
        }

        private void OnTrimmerChanged(TrimmerChangedEvent e)
        {
            // Once finishing clears the pending set, the remaining paths in the same event no
            // longer match, so the finish step runs only once.
            foreach (string path in e.TrimmerPath.Where(path => pendingToggleChanges.ContainsKey(path)))
            {
                pendingToggleChanges[path] = true;
                if (pendingToggleChanges.All(kv => kv.Value))
                {
                    OnTogglingFinished();
                }
            }
        }

        private void OnTogglingFinished()
        {
            UnsubscribeFromEvent<Galmeria.Phoenix.Application.BusinessTierFacade.TrimmerChangedEvent>(OnTrimmerChanged);
            pendingToggleChanges.Clear();
            onTogglingFinished?.Invoke();
        }

        /// <summary>
        /// Any value other than Tonal or Spoken throws, in both Refresh and
        /// ToggleToNotificationType.
        /// </summary>
        private static string GetTargetStateAsString(NotificationType target) => target switch
        {
            NotificationType.Tonal => "tonal",
            NotificationType.Spoken => "spoken",
            _ => throw new ArgumentException("Unknown notification target.")
        };
#endregion
    }
}
