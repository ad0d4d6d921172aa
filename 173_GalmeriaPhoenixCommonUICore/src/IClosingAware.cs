namespace Galmeria.Phoenix.CommonUI.Core
{
    using System;

    /// <summary>
    /// An interface that is used within the UI infrastructure to solicit closing
    /// information from a Phoenix module. The ModuleController class will check every
    /// View to see if it implements IClosingAware, and if it does will use it to
    /// make sure that everything is ok before closing, and that a view
    /// (e.g. Dialog or Window) can't be closed with an active operation
    /// going on.
    /// </summary>
    public interface IClosingAware
    {
        /// <summary>
        /// Gives a ViewModel a chance to be part of a Busy state.
        /// This is typically used during closing, where a view
        /// may implement TryClose & will not call the requester
        /// back (For the framework to close) until busy is complete
        /// This, at minimum, would be used if the View is waiting
        /// for a Process Monitor to complete an operation
        /// </summary>
        bool IsBusy();

        /// <summary>
        /// Used to determine if a view can be closed under the current
        /// conditions. There are two additional parameters that can be passed
        /// in to either provide more information for the ViewModel in its
        /// decision to allow closing, or as a suggestion to which states
        /// the framework will attempt to move the ViewModel to
        /// </summary>
        /// <param name="statesToEnter">Optional array of string states provided as a hint
        /// to which states the framework will attempt to move the ViewModel to</param>
        bool CanClose(string[] statesToEnter = null);

        /// <summary>
        /// Raised once the view has closed, so listeners can detach or release resources.
        /// </summary>
        event EventHandler Closed;

        /// <summary>
        /// Called after closing so the implementer can release subscriptions and resources; its
        /// relation to Closed is not defined here.
        /// </summary>
        void CleanupAfterClosing();
    }
}
