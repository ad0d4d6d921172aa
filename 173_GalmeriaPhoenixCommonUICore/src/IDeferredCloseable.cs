namespace Galmeria.Phoenix.CommonUI.Core
{
    using System.Threading.Tasks;

    /// <summary>
    /// An interface that is used within the UI infrastructure to request for closing
    /// a Phoenix module. The ModuleController class will check every
    /// ViewModel to see if it implements IDeferredCloseable when closing a Phoenix module. 
    /// It will use this interface to run the Close async call and wait for the user 
    /// actually choose whether or not they'd like to close the window, if the interface is not defined, 
    /// then the the ModuleController will run close on the window.
    /// </summary>
    public interface IDeferredCloseable
    {
        /// <summary>
        /// Used to determine if a async close method can be closed under the current
        /// conditions.
        /// </summary>
        Task<bool> TryCloseAsync();
    }
}
