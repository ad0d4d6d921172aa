using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Galmeria.Phoenix.ModuleApi
{
    /// <summary>
    /// Represents a new action.
    /// </summary>
    public interface INewAction
    {
        /// <summary>
        /// Gets a value indicating the grouping date of the action. This date is used to group actions
        /// in the Module Browse and also to determine which actions can be matched together. For example, in a sequential comparison module may want to
        /// compare measurements against recent previous measures... this is possible by using the ActionGroup date to find actions close to another ActionGroup date.
        /// Additionally, when the search for previous actions, a module will recive a large set of actions in the Action.ActionGroup order. Thus it can buil a nice
        /// overview and comparison list simply by iterating over the sets of actions (based on their ActionGroup dates).
        /// </summary>
        DateTime ActionGroup { get; }

        /// <summary>Gets the data type of the action.</summary>
        IDataType DataType { get; }

        /// <summary>Gets the description of the action.</summary>
        string Description { get; }

        /// <summary>Gets a value indicating whether the action is hidden.</summary>
        bool Hidden { get; }

        /// <summary>
        /// Gets the referenced actions for this action. This can be thought of as a tree, so referenced actions can also have referenced actions.
        /// </summary>
        int[] ReferencedActions { get; }
        
        /// <summary>
        /// Retrieves the archived actions of the action.
        /// Archived actions are those actions that have been updated.
        /// </summary>
        /// <returns>A task that represents the asynchronous operation. The task result contains 
        /// a read-only list of archived actions.</returns>
        Task<IReadOnlyList<IAction>> GetArchivedActions();

        /// <summary>
        /// Gets the fast view of the action.
        /// </summary>
        Task<IFastView> GetFastView();

        /// <summary>
        /// Gets the public data of the action.
        /// </summary>
        /// <returns>The public data as a byte array.</returns>
        byte[] GetPublicData();

        /// <summary>
        /// Retrieves the private data of the action.
        /// This data is only accessible to the module that created the action.
        /// </summary>
        /// <returns>The private data as a byte array.</returns>
        byte[] GetPrivateData();
        
        /// <summary>
        /// Sets the fast view format and data. This data is used to quickly be displayed in the Noah Module Browser...
        /// can be a PDF or RTF or ... and the module should use the most appropriate format.
        /// </summary>
        /// <param name="format">The format of the data.</param>
        /// <param name="data">The data to be set.</param>
        void SetFastView(NoahFastViewDataFormat format, byte[] data);

        /// <summary>
        /// Sets the referenced actions for this action. This can be thought of as a tree, so referenced actions can also have referenced actions.
        /// </summary>
        /// <param name="referencedActions">The actions to be referenced.</param>
        void SetReferencedActions(int[] referencedActions);
    
    }
}
