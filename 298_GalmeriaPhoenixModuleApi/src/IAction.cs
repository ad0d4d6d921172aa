using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Galmeria.Phoenix.ModuleApi
{
    /// <summary>
    /// Represents an action in the system.
    /// </summary>
    public interface IAction
    {
        /// <summary>
        /// Gets a value indicating the grouping date of the action. This date is used to group actions
        /// in the Module Browse and also to determine which actions can be matched together. For example, in a sequential comparison module may want to
        /// compare measurements against recent previous measures... this is possible by using the ActionGroup date to find actions close to another ActionGroup date.
        /// Additionally, when the search for previous actions, a module will recive a large set of actions in the Action.ActionGroup order. Thus it can buil a nice
        /// overview and comparison list simply by iterating over the sets of actions (based on their ActionGroup dates).
        /// </summary>
        DateTime ActionGroup { get; }

        /// <summary>
        /// Gets the create date of the action.
        /// This date is the actual date that the action was creaed. Actions are not moved around in tiem... To represent the timing of a test this date is used.
        /// A module can set this to the date of the testing or date of evaluaiton, which ever is more accurate. 
        /// </summary>
        DateTime CreateDate { get; }

        /// <summary>
        /// Gets the data type of the action.
        /// </summary>
        IDataType DataType { get; }

        /// <summary>
        /// Gets the description of the action.
        /// </summary>
        string Description { get; }

        /// <summary>
        /// Gets a value indicating whether the action is hidden.
        /// </summary>
        bool Hidden { get; }

        /// <summary>
        /// Gets the ID of the action.
        /// </summary>
        int Id { get; }

        /// <summary>
        /// Unlike Id, which changes when a copied action is resaved, this is a separate identifier
        /// typed as Guid.
        /// </summary>
        Guid Guid { get; }

        /// <summary>
        /// Gets the last modified date of the action.
        /// </summary>
        DateTime LastModifiedDate { get; }

        /// <summary>
        /// Gets the ID of the module associated with the action.
        /// </summary>
        int ModuleId { get; }

        /// <summary>
        /// Gets the IDs of the referenced actions.
        /// </summary>
        int[] ReferencedActions { get; }

        /// <summary>
        /// Retrieves the archived actions associated with the action.
        /// </summary>
        /// <returns>A list of archived actions.</returns>
        Task<IReadOnlyList<IAction>> GetArchivedActions();

        /// <summary>
        /// Retrieves the fast view of the action.
        /// </summary>
        /// <returns>The fast view of the action.</returns>
        Task<IFastView> GetFastView();

        /// <summary>
        /// Retrieves the public data of the action.
        /// </summary>
        /// <returns>The public data of the action.</returns>
        Task<byte[]> GetPublicData();
        
        /// <summary>
        /// Retrieves the private data of the action.
        /// </summary>
        /// <returns>The private data of the action.</returns>    
        Task<byte[]> GetPrivateData();
        
        /// <summary>
        /// Creates a copy of the action.
        /// This function should be used when updating individual fields in an action, as the date cannot be set directly.
        /// Once the action is updated it should be resaved and the new action id returned should be stored so future queries
        /// for the action produce the update action.
        /// </summary>
        /// <returns>A copy of the action.</returns>
        IAction Copy();
    }
}
