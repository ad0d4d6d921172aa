using System;
using System.Collections.Generic;

namespace Galmeria.Phoenix.ModuleApi
{
    /// <summary>
    /// Defines the interface for a session.
    /// </summary>
    public interface ISession
    {
        /// <summary>
        /// Gets the list of actions for the session.
        /// </summary>
        IReadOnlyList<IAction> Actions { get; }

        /// <summary>
        /// Gets the creation date of the session.
        /// </summary>
        DateTime CreateDate { get; }

        /// <summary>
        /// Gets the ID of the session.
        /// </summary>
        int Id { get; }
    }
}
