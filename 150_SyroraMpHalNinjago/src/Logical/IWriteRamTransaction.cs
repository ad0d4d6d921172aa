using System.Collections.Generic;
using Syrora.MpHal.MetaxRuntimeModel;

namespace Syrora.MpHal.Ninjago.Logical
{
    /// <summary>
    /// The transaction which writes variable Ram scopes into the application.
    /// </summary>
    public interface IWriteRamTransaction
    {
        /// <summary>
        /// Access to the variables of the transaction.
        /// </summary>
        IEnumerable<IVariable> Variables { get; }

        /// <summary>
        /// The variables of the transaction that contain scope changes.
        /// </summary>
        IEnumerable<IVariable> ScopeChanges { get; }

        /// <summary>
        /// The variables of the transaction that contain state changes.
        /// </summary>
        IEnumerable<IVariable> StateChanges { get; }

        /// <summary>
        /// Does the transaction have something to do apart from storing
        /// defined or/and updated variables?
        /// </summary>
        bool HasActions { get; set; }

        /// <summary>
        /// Sets or gets the transaction access code.
        /// </summary>
        int AccessCode { get; set; }

        /// <summary>
        /// Adds the instrument content variables to the transaction. If any variables match the names of scoped or state variables, they are skipped (=> not added to transaction).
        /// </summary>
        /// <param name="variables">The variables to add.</param>
        /// <param name="verifyRam"> Should value be verified after written to ram, </param>
        void AddContentVariables(IEnumerable<IVariable> variables, bool verifyRam = false);

        /// <summary>
        /// Adds the scoped instrument variables to the transaction.
        /// </summary>
        /// <param name="scopeChanges">The scoped variables to add.</param>
        void AddScopeChanges(IEnumerable<IVariable> scopeChanges);

        /// <summary>
        /// Adds the instrument state variables to the transaction.
        /// </summary>
        /// <param name="activationInfo">The state variables to add.</param>
        void AddStateChanges(IEnumerable<IVariable> activationInfo);
    }
}
