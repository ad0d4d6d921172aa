using System;
using System.Collections.Generic;
using Galmeria.Office.DataProvider;
using Galmeria.Office.Noah4;

namespace Galmeria.Office.NhaFileCommon
{
    /// <summary>
    /// Interface for a session.
    /// </summary>
    public interface INoahSession
    {
        /// <summary>
        /// List of actions in this session.
        /// </summary>
        IList<INoahAction> Actions { get; }
      
        /// <summary>
        /// Date when this session got created.
        /// </summary>
        DateTime DateCreated { get; set; }

        /// <summary>
        /// Sorts the actions.
        /// </summary>
        /// <remarks>
        /// As this only needs to happen when writing sessions to a native format file, this
        /// will be done in <see cref="IOasDataProvider.ProcessSessionData()" /> in about to
        /// write sessions.
        /// </remarks>
        /// <param name="comparable">using this compare strategy.</param>
        void SortActions(IComparer<INoahAction> comparable);
    }
}
