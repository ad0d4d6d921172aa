using System;
using System.Collections.Generic;
using System.Linq;
using Syrora.MpHal.LoggingInterface;
using Syrora.MpHal.MetaxRuntimeModel;
using Syrora.MpHal.MetaxRuntimeModel.Physical;

namespace Syrora.MpHal.Ninjago.Logical
{
    /// <summary>
    /// This type supports writing of RAM variables by collecting variable changes and the access code to
    /// be changed. Note that the changes are not required to be in the cache at the point of the access code change.
    /// </summary>
    public class WriteRamTransaction : IWriteRamTransaction
    {
        private readonly List<IVariable> variableCollection;
        private readonly List<IVariable> scopeChanges;
        private readonly List<IVariable> stateChanges;

        private bool hasActions;

        /// <summary>
        /// Initializes a new instance of the <see cref="WriteRamTransaction"/> class.
        /// </summary>
        public WriteRamTransaction()
        {
            this.scopeChanges = new List<IVariable>();
            this.stateChanges = new List<IVariable>();
            this.variableCollection = new List<IVariable>();
        }

        /// <summary>
        /// Gets a value indicating whether the transaction contains variables to be changed.
        /// </summary>
        public bool HasActions
        {
            // True whenever AccessCode is positive, even with no variables queued, so setting an
            // access code alone makes the transaction actionable. A negative code does not count.
            get => this.AccessCode > 0 || this.hasActions;
            set => this.hasActions = value;
        }

        /// <summary>
        /// Gets the collection of variables.
        /// </summary>
        public IEnumerable<IVariable> Variables => this.variableCollection;

        /// <summary>
        /// Gets the collection of scope changes variables.
        /// </summary>
        public IEnumerable<IVariable> ScopeChanges => this.scopeChanges;

        /// <summary>
        /// Gets the collection of state changes variables.
        /// </summary>
        public IEnumerable<IVariable> StateChanges => this.stateChanges;

        /// <summary>
        /// Gets or sets the access code to be temporary set in the control state. If the zero value, it indicates that this write should not affect the control state.
        /// </summary>
        public int AccessCode { get; set; }

        /// <summary>
        /// Adds the content variables.
        /// </summary>
        /// <param name="variables">The variables.</param>
        /// <param name="verifyRam">if set to <c>true</c> require all variables to be RAM variables.</param>
        public void AddContentVariables(IEnumerable<IVariable> variables, bool verifyRam = false)
        {
            ArgumentNullException.ThrowIfNull(variables, nameof(variables));

            foreach (var variable in variables)
            {
                // Without verifyRam any memory type is accepted. When it throws partway, variables
                // already added before the bad one stay in the collection.
                if (verifyRam && !variable.MemoryTypes.HasFlag(MemoryTypes.RAM))
                {
                    throw new ArgumentException("Only RAM variables are allowed.", nameof(variables));
                }

                this.variableCollection.Add(variable);
            }

            // Checks the whole collection, not this batch, so an empty input leaves hasActions as
            // it was. Nothing here ever resets it to false; only the setter can.
            if (this.variableCollection.Any())
            {
                this.hasActions = true;
            }
        }

        /// <summary>
        /// Adds the scope changes variables.
        /// </summary>
        /// <param name="variables">The variables.</param>
        public void AddScopeChanges(IEnumerable<IVariable> variables)
        {
            ArgumentNullException.ThrowIfNull(variables, nameof(variables));

            foreach (var scopeChange in variables)
            {
                // Each item must be a ScopeSelectionVariable; a bad item throws after earlier
                // items have been added.
                if (scopeChange is not ScopeSelectionVariable)
                {
                    throw new ArgumentException($"Only {nameof(ScopeSelectionVariable)} are allowed.", nameof(variables));
                }

                this.scopeChanges.Add(scopeChange);
            }

            if (this.scopeChanges.Any())
            {
                this.hasActions = true;
            }
        }

        /// <summary>
        /// Adds the state changes variables.
        /// </summary>
        /// <param name="variables">The variables.</param>
        public void AddStateChanges(IEnumerable<IVariable> variables)
        {
            ArgumentNullException.ThrowIfNull(variables, nameof(variables));

            foreach (var stateChange in variables)
            {
                // Rejects only non-RAM variables that are flagged as state; a non-RAM variable
                // without the State flag is still accepted.
                if (!stateChange.MemoryTypes.HasFlag(MemoryTypes.RAM) && stateChange.VariableTypes.HasFlag(VariableTypes.State))
                {
                    throw new ArgumentException("Only RAM state variables are allowed.", nameof(variables));
                }

                this.stateChanges.Add(stateChange);
            }

            if (this.stateChanges.Any())
            {
                this.hasActions = true;
            }
        }
    }
}
