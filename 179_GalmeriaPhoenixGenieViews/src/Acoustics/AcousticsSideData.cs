using System;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.Acoustics {
    /// <summary>
    /// The side data for the acoustics view.
    /// </summary>
    /// <seealso cref="Galmeria.Phoenix.GenieViews.Acoustics.AcousticsFunctionsSideData" />
    [Export(typeof(AcousticsSideData))]
    public class AcousticsSideData : AcousticsFunctionsSideData {
        /// <summary>
        /// The two commands act as a yes/no pair; the selected one always mirrors
        /// ReprescribeSettings.
        /// </summary>
        private readonly UICommand represcribeSettingsOnCommand;
        private readonly UICommand represcribeSettingsOffCommand;

        /// <summary>
        /// Gets or sets a value indicating whether to represcribe prescribed settings.
        /// </summary>
        public bool ReprescribeSettings {
            get {
                return this.GetBackingValue<bool>();
            }

            set {
                this.SetBackingValue(value);
                // Keeps SelectedReprescribeSettingsCommand in step with every change, including
                // changes made by the command handlers.
                this.UpdateCommandsState();
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to represcribe prescribed settings is available.
        /// </summary>
        public bool IsReprescribeAvailable {
            get {
                return this.GetBackingValue<bool>();
            }

            set {
                this.SetBackingValue(value);
            }
        }

        /// <summary>
        /// Gets or sets the selected represcribe settings command.
        /// </summary>
        public UICommand SelectedReprescribeSettingsCommand {
            get {
                return this.GetBackingValue<UICommand>();
            }

            set {
                this.SetBackingValue(value);
            }
        }

        /// <summary>
        /// Gets the commands for changing represcribe settings.
        /// </summary>
        public UICollection<IUICommand> ReprescribeSettingsCommands { get; }

        /// <summary>
        /// Gets or sets the simplified represcribe toggle command.
        /// </summary>
        public IUICommand ReprescribeToggleCommand {
            get {
                return this.GetBackingValue<UICommand>();
            }

            set {
                this.SetBackingValue(value);
            }
        }

        /// <summary>
        /// Gets or sets whether to show the recommend represcription info icon.
        /// </summary>
        public bool ShowRecommendReprescriptionInfoIcon {
            get {
                return this.GetBackingValue<bool>();
            }

            set {
                this.SetBackingValue(value);
            }
        }

        /// <summary>
        /// Gets or sets the recommend represcription info tool tip key.
        /// </summary>
        [LanguageChangeAware()]
        public string RecommendReprescriptionToolTipKey {
            get {
                return this.GetBackingValue<string>();
            }

            set {
                this.SetBackingValue(value);
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AcousticsSideData"/> class.
        /// </summary>
        [ImportingConstructor()]
        public AcousticsSideData(Action executeReprescribeSettings, Lazy<ISortingService> sortingService, Lazy<CommonUI.Support.ISelectionSupport> selectionSupport)
            : base(sortingService, selectionSupport) {

            // Sets the flag and runs the callback only when the value actually changes, so
            // repeated clicks on the same choice do nothing.
            Action onExecute = () => {
                if (!this.ReprescribeSettings) {
                    this.ReprescribeSettings = true;
                    // The flag is set before the callback runs, so the callback sees the new
                    // value.
                    executeReprescribeSettings?.Invoke();
                }
            };

            Action offExecute = () => {
                if (this.ReprescribeSettings) {
                    this.ReprescribeSettings = false;
                    executeReprescribeSettings?.Invoke();
                }
            };

            // Both commands can execute only while represcription is available.
            this.represcribeSettingsOnCommand = new UICommand(
                onExecute,
                () => this.IsReprescribeAvailable)
            { Id = "Represcribe.Yes", LabelKey = "String.Common.Command.Yes.Label" };
            this.represcribeSettingsOffCommand = new UICommand(
                offExecute,
                () => this.IsReprescribeAvailable)
            { Id = "Represcribe.No", LabelKey = "String.Common.Command.No.Label" };

            UICollection<IUICommand> represcribeSettingsCommands = new UICollection<IUICommand>();
            represcribeSettingsCommands.Add(this.represcribeSettingsOnCommand);
            represcribeSettingsCommands.Add(this.represcribeSettingsOffCommand);

            this.ReprescribeSettingsCommands = represcribeSettingsCommands;

            // The toggle maps its checked state onto the yes/no commands, so it shares their no-op
            // guard and availability check.
            this.ReprescribeToggleCommand = new UICommand(
                () => {
                    if (this.ReprescribeToggleCommand.IsChecked) {
                        this.represcribeSettingsOnCommand.Execute();
                    }
                    else {
                        this.represcribeSettingsOffCommand.Execute();
                    }
                },
                () => this.IsReprescribeAvailable) {
                    Id = "ReprescribeToggle",
                    LabelKey = "String.CalculatePrescribedSettings.Header",
                    IsChecked = true
                };

            // Sets the initially selected command; with the flag at its default of false this is
            // the "No" command.
            this.UpdateCommandsState();
        }

        private void UpdateCommandsState() {
            this.SelectedReprescribeSettingsCommand =
                this.ReprescribeSettings ? this.represcribeSettingsOnCommand : this.represcribeSettingsOffCommand;
        }

        /// <summary>
        /// Refreshes the command state.
        /// </summary>
        public void RefreshCommandState() {
            // Re-evaluates CanExecute on both commands after IsReprescribeAvailable may have
            // changed.
            this.ReprescribeSettingsCommands.ForEach(c => c.Refresh());

            // When represcription is unavailable the toggle is shown checked regardless of the
            // stored flag.
            this.ReprescribeToggleCommand.IsChecked = !this.IsReprescribeAvailable || this.ReprescribeSettings;
            this.ReprescribeToggleCommand.Refresh();
        }

        /// <summary>
        /// The factory for <see cref="AcousticsSideData"/>
        /// </summary>
        /// <param name="executeReprescribeSettings">The represcribe settings action.</param>
        /// <returns>The instance of <see cref="AcousticsSideData"/>.</returns>
        [ImportingFactory]
        public delegate AcousticsSideData Factory(Action executeReprescribeSettings);
    }
}
