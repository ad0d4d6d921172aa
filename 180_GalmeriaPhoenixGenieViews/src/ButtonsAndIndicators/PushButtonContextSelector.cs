/*
 * Tracks which push-button use case, Standard or Phone, is active, and exposes each one as a
 * selectable subcommand under this command. Picking Phone saves the current side coupling setting
 * and forces coupling on. Picking any other case writes the saved setting back. Every real change
 * sets PushButtonContext, raises StateChanged, moves the selection to the matching subcommand, and
 * then refreshes SideCouplingData. UpdateAvailableCommands adds or removes the Phone subcommand
 * when call control support changes.
 */
using System;
using System.Linq;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using static Galmeria.Phoenix.CommonUI.PushButtonUseCase;

namespace Galmeria.Phoenix.GenieViews.ButtonsAndIndicators
{
    public class PushButtonContextSelector : HierarchicalUICommand
    {
        public SideCouplingData SideCouplingData { get; set; }
        public PushButtonUseCase PushButtonContext { get; set; }
        public Action<PushButtonUseCase> StateChanged { get; set; }

        /// <summary>
        /// Saved side coupling value that a later switch away from Phone writes back. It stays
        /// false until SetRestorePointForSideCoupling runs with SideCouplingData set.
        /// </summary>
        private bool currentGlobalSideCouplingState = false;

        public static PushButtonUseCase DefaultUseCase => Standard;

        public PushButtonContextSelector(bool isCallControlSupported)
        {
            Id = "ChangePushButtonUseCaseCommand";

            // Default context is always available.
            Subcommands.Add(new UICommand(
                    execute: () => ChangePushButtonUseCase(Standard),
                    canExecute: () => true
                )
            {
                Id = Standard.ToString(),
                LabelKey = "String.PushButtons.UseCase.Standard",
                DescriptionKey = "String.PushButtons.UseCase.Standard.Description"
            });

            // Both branches leave Standard selected. The else branch uses Single(), which throws
            // unless the list holds exactly one subcommand.
            if (isCallControlSupported)
                AddCallControlState();
            else
                SelectedSubcommand = Subcommands.Single();
        }

        public void RestoreToDefaultSelection()
        {
            ChangePushButtonUseCase(DefaultUseCase);
        }

        public void UpdateAvailableCommands(bool isCallControlSupported)
        {
            // SingleOrDefault returns null when no Phone subcommand exists and throws if more than
            // one shares that Id.
            var contextCommand = Subcommands.SingleOrDefault(contextCommand =>
                contextCommand.Id == Phone.ToString());
            var callControlContextExists = contextCommand != null;

            // Only a change in support does anything. A matching state, such as supported with
            // Phone present, leaves the list as it is.
            if (isCallControlSupported && !callControlContextExists)
            {
                AddCallControlState();
            }
            else if (!isCallControlSupported && callControlContextExists)
            {
                RemoveCallControlState(contextCommand);
                // A removed Phone context must not stay active, so the case falls back to
                // Standard. This goes through the normal change path, so side coupling is restored
                // too.
                RestoreToDefaultSelection();
            }
        }

        public void SetRestorePointForSideCoupling()
        {
            if (SideCouplingData != null) 
                currentGlobalSideCouplingState = SideCouplingData.IsSideCouplingOn;
        }

        public void RestoreSideCouplingState()
        {
            SetSideCouplingState(currentGlobalSideCouplingState);
        }

        private void UpdateSelectedSubCommand(PushButtonUseCase preferredContext)
        {
            // Single throws if no subcommand has this Id, for example Phone after it was removed.
            SelectedSubcommand = Subcommands.Single(x => x.Id == preferredContext.ToString());
        }

        private void ChangePushButtonUseCase(PushButtonUseCase newUseCase)
        {
            // Selecting the current case again returns at once, so the coupling restore point is
            // not overwritten.
            if (newUseCase == PushButtonContext)
                return;

            if (newUseCase == Phone)
            {
                // Order matters here: the old value is saved before coupling is forced on. For
                // example, if coupling was off, it is turned on for Phone and switched off again
                // on return to Standard.
                SetRestorePointForSideCoupling();
                SetSideCouplingState(true);
            }
            else
            {
                RestoreSideCouplingState();
            }

            PushButtonContext = newUseCase;
            StateChanged?.Invoke(PushButtonContext);
            UpdateSelectedSubCommand(newUseCase);
            SideCouplingData?.RefreshState();
        }

        private void SetSideCouplingState(bool newState)
        {
            if (SideCouplingData != null)
                SideCouplingData.IsSideCouplingOn = newState;
        }
        
        private void AddCallControlState()
        {
            Subcommands.Add(CreatePhoneContextUiCommand());
            // Selects Standard without changing PushButtonContext or side coupling.
            UpdateSelectedSubCommand(DefaultUseCase);
        }

        private void RemoveCallControlState(IUICommand callControlCommand)
        {
            Subcommands.Remove(callControlCommand);
        }

        private UICommand CreatePhoneContextUiCommand()
        {
            return new UICommand(
                execute: () => ChangePushButtonUseCase(Phone),
                canExecute: () => true)
            {
                Id = Phone.ToString(),
                LabelKey = "String.PushButtons.UseCase.Phone",
                DescriptionKey = "String.PushButtons.UseCase.Phone.Description"
            };
        }
    }
}
