/*
 * Base view model for the dialog in which the user picks the office module that supplies REM data.
 * Initialize loads the names of the AudiogramWithTympanogram modules. AddCommands builds the
 * Cancel, Ok and "use as default" commands. The Ok and "use as default" commands are enabled only
 * while SelectedModule is one of the loaded names. Confirming can save the choice as default,
 * looks the module up again to get its id, and passes name and id to the command registered as
 * "SetModuleId".
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.BusinessLogic.Office;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.CommonUI.Support.AutoFit
{
    public abstract class AutoFitRemModuleSelectionViewModelBase : ConfirmationDialogViewModelBase
    {
        private readonly Lazy<IFittingSupport> fittingSupport;
        private readonly Lazy<IAutoFitPreferenceManager> preferenceManager;
        private readonly Lazy<IOfficeSystemManager> officeSystemManager;
        /// <summary>
        /// Filled only in Initialize, so the Ok and default commands' checks must not run before
        /// it.
        /// </summary>
        public IReadOnlyCollection<string> Modules { get; private set; }

        public string SelectedModule { get; set; }

        /// <summary>
        /// Turned off because AddCommands defines and registers its own cancel command.
        /// </summary>
        protected override bool AutomaticallyHookCancelButton => false;

        public UICommand SetModuleAsDefaultCommand { get; private set; }

        [ImportingConstructor]
        public AutoFitRemModuleSelectionViewModelBase(IViewModelSupport viewModelSupport,
            Lazy<IFittingSupport> fittingSupport,
            Lazy<IAutoFitPreferenceManager> preferenceManager,
            Lazy<IOfficeSystemManager> officeSystemManager)
            : base(viewModelSupport)
        {
            this.fittingSupport = fittingSupport;
            this.preferenceManager = preferenceManager;
            this.officeSystemManager = officeSystemManager;
        }

        public override void Initialize()
        {
            base.Initialize();
            Modules = GetModules();
        }

        protected override void AddCommands()
        {
            CancelCommand = new UICommand(() => 
            {
                // Cancelling also sets DialogResult to true; the "CancelAutoFitRemModuleSelection"
                // id is what callers use to tell it apart from Ok.
                DialogResult = true;
            })
            {
                Id = "CancelAutoFitRemModuleSelection",
                LabelKey = "String.Common.Command.Cancel.Label"
            };
            RegisterCommand(CancelCommand);
            Commands.Add(CancelCommand);

            // Equals is case-sensitive, and a null SelectedModule matches no name, so nothing can
            // be confirmed until a listed module is selected.
            Commands.Add(new UICommand(SetDefaultModule, () => Modules.Any(m => m.Equals(SelectedModule)))
            {
                Id = "Ok",
                LabelKey = "String.Common.Command.Ok.Label"
            });

            // Its execute action does nothing; only its IsChecked state matters, and
            // SetDefaultModule reads it.
            SetModuleAsDefaultCommand = new UICommand(
                delegate { }, () => Modules.Any(m => m.Equals(SelectedModule))
            )
            {
                Id = "AdditionalOption",
                LabelKey = "String.AutoFitRemModuleSelection.UseModuleAsDefault"
            };
        }

        protected override void InitializeConfirmationCommands(IDictionary<string, Action> actionsMapping, IDictionary<string, Func<bool>> canExecutes = null, string primaryCommandId = null)
        {
            // Forwards the mapping with fixed flags and ignores the canExecutes argument.
            MapCommandsWithUserDefinedActionsInternal(actionsMapping, false, true, null, primaryCommandId);
        }

        private void SetDefaultModule()
        {
            // The default is written only when the option is checked; the module is applied either
            // way.
            if (this.SetModuleAsDefaultCommand.IsChecked)
            {
                preferenceManager.Value.SetModuleName(SelectedModule);
            }

            // The module list is fetched again rather than reusing Modules, because Modules holds
            // only names and the id is needed here.
            var selectedModuleDescriptor = this.officeSystemManager.Value.GetModuleList(fittingSupport.Value.Connection,
                    OfficeModuleType.AudiogramWithTympanogram)
                    .ToList().Find(m => m.ModuleName.Equals(SelectedModule));

            // A new descriptor holding only the name and id is passed, not the fetched descriptor.
            GetCommand("SetModuleId").Execute(new OfficeModuleDescriptor { ModuleName = selectedModuleDescriptor.ModuleName, ModuleId = selectedModuleDescriptor.ModuleId });

            this.DialogResult = true;
        }

        private List<string> GetModules()
        {
            return new List<string>(this.officeSystemManager.Value
                .GetModuleList(fittingSupport.Value.Connection, OfficeModuleType.AudiogramWithTympanogram)
                .Select(x => x.ModuleName));
        }
    }
}
