using System.Linq;
using System.Windows;
using Galmeria.Phoenix.CommonUI.Core;

namespace Galmeria.Phoenix.CommonUI
{
    /// <summary>
    /// Resource manager which maintains a list of user preference changed dictionaries.
    /// When a view gets activated on a new UI thread, the manager calculates a proper set
    /// of user preferences dictionaries and stores a copy of them as the current set of user preferences
    /// applied to the UI thread.
    /// 
    /// All user preferences consumed by a view should be merged into the view before it's rendered.
    /// 
    /// This prevents dynamic resolution of settings as a result from the means of bindings during 
    /// the view lifecycle.
    /// </summary>
    internal interface INewUIThreadResourcesManager
    {
        /// <summary>
        /// Stores fixed set of user preference resources for new UI thread.
        /// </summary>
        /// <param name="newUiThreadId">The id of new thread to store preferences for.</param>
        /// <param name="resources">Resources for new UI thread.</param>
        void StoreResourcesForNewUIThread(int newUiThreadId, ResourceDictionary resources);

        /// <summary>
        /// Gets the fixed set of user preferences for the provided UI thread or null.
        /// </summary>
        /// <param name="newUiThreadId">The id of new UI thread to get preferences for.</param>
        /// <returns>Resources that apply to new UI thread. Null, if no resources.</returns>
        ResourceDictionary GetResourcesForNewUIThread(int newUiThreadId);

        /// <summary>
        /// Removes fixed set of user preferences for the provided UI thread.
        /// </summary>
        /// <param name="newUiThreadId">The id of new UI thread to removes preferences for.</param>
        void RemoveResourcesForNewUIThread(int newUiThreadId);
    }
}
