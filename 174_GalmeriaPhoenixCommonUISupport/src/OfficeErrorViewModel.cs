/*
 * Backs an error dialog that shows a left-aligned SaveSupportFile button and one right-aligned
 * button for each entry in the action dictionary passed as state. Each of those buttons runs its
 * action and then sets DialogResult to true.
 */
using System;
using System.Collections.Generic;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.CommonUI.Support
{
    [Export(typeof(OfficeErrorViewModel), IsSingleton = false)]
    public class OfficeErrorViewModel : ConfirmationDialogViewModelBase
    {
        private Dictionary<string, Action> actions;

        [ImportingConstructor]
        public OfficeErrorViewModel(IViewModelSupport viewModelSupport)
            : base(viewModelSupport)
        {
        }

        public override void Initialize(object state)
        {
            // The state must be a Dictionary<string, Action>; any other type makes the cast throw.
            // It is stored before base.Initialize runs.
            actions = (Dictionary<string, Action>)state;

            base.Initialize(state);
        }

        protected override void AddCommands()
        {
            base.AddCommands();

            this.Commands.Add(new UICommand(GetCommand("SaveSupportFile"))
            {
                Id = "SaveSupportFile",
                LabelKey = "String.Common.Command.SaveSupportFile.Label",
                Alignment = ButtonAlignment.Left
            });

            foreach (var action in actions)
            {
                this.Commands.Add(new UICommand(() =>
                {
                    action.Value();

                    DialogResult = true;
                })
                {
                    // The label key is built from the dictionary key; for example, the key "Retry"
                    // gives "String.Common.Command.Retry.Label".
                    Id = action.Key,
                    LabelKey = "String.Common.Command." + action.Key + ".Label",
                    Alignment = ButtonAlignment.Right
                });
            }
        }

        /// <summary>
        /// Has an empty body, so no confirmation commands are set up through this path; the buttons
        /// come only from AddCommands.
        /// </summary>
        protected override void InitializeConfirmationCommands(IDictionary<string, Action> actionsMapping, IDictionary<string, Func<bool>> canExecutes = null, string primaryCommandId = null)
        {
            return;
        }
    }
}
