/*
 * Shows options built from actions supplied by the caller and runs the chosen one when Ok is
 * pressed. MapCommandsWithUserDefinedActions has to run before Ok, because it fills Options and
 * preselects the first entry. Ok executes SelectedOption and then sets DialogResult to true.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Input;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.GenieViews.NewAudiogram
{
    [Export(typeof(NewAudiogramViewModel), IsSingleton = false)]
    public class NewAudiogramViewModel : PhoenixViewModelBase, ICommandsMapper
    {
        #region Constructors

        [ImportingConstructor]
        public NewAudiogramViewModel(IViewModelSupport viewModelSupport)
            : base(viewModelSupport)
        {
          
        }

        #endregion Constructors

        #region Public Properties

        public List<IUICommand> Options { get; private set;}

        public IUICommand SelectedOption { get; set; }

        #endregion Public Properties

   

        #region Overridden Methods


        protected override void AddCommands()
        {
            base.AddCommands();
            Commands.Add(new UICommand(ExecuteOk)
            {
                Id = "Ok",
                LabelKey = "String.Common.Command.Ok.Label"
            });

        }

        #endregion Overridden Methods

        #region Command Handlers

        /// <summary>
        /// If SelectedOption has not been set, this cast cannot run the command.
        /// </summary>
        private void ExecuteOk()
        {
             ((ICommand)SelectedOption).Execute(null);
             DialogResult = true; 
        }


   
        #endregion Command Handlers

        #region Public Methods

        public void MapCommandsWithUserDefinedActions(IDictionary<string, Action> actionsMapping, IDictionary<string, Action<object>> objectCommands = null, IDictionary<string, Func<bool>> canExecutes = null)
        {

            // Each key becomes both the command Id and the suffix of its label key. For example,
            // the key Manual gives String.NewAudiogram.Option.Manual.
            List<IUICommand> opts = new ();

            foreach (var mapping in actionsMapping)
            {
                UICommand command = new(mapping.Value);
                {                    
                     command.Id = mapping.Key;
                     command.LabelKey = $"String.NewAudiogram.Option.{mapping.Key}";
                };
                opts.Add(command);

             
            }
            Options = opts;
            // Options keep the dictionary's enumeration order. An empty mapping makes First throw
            // InvalidOperationException.
            SelectedOption = Options.First();
            

        }
        #endregion Public Methods
    }
}
