using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Galmeria.Phoenix.ModuleApi
{
    /// <summary>
    /// Represents the interface for the ModuleApi class.
    /// </summary>
    public interface IModuleApi : IDisposable
    {
        /// <summary>
        /// Asynchronously connects to the Noah Module with the specified module ID.
        /// </summary>
        /// <param name="moduleId">The ID of the module to connect to.</param>
        /// <returns>A task that represents the asynchronous operation.</returns>
        Task<ModuleConnectionResult> Connect(int moduleId);

        /// <summary>
        /// Asynchronously disconnects from the Noah Module.
        /// </summary>
        /// <returns>A task that represents the asynchronous operation.</returns>
        Task<bool> Disconnect();

        /// <summary>
        /// Asynchronously saves an action.
        /// </summary>
        /// <param name="action">The new action to save.</param>
        /// <returns>A task that represents the asynchronous operation. The task result contains the ID of the saved action.</returns>
        Task<int> SaveAction(INewAction action);

        /// <summary>
        /// Asynchronously retrieves an action with the specified ID.
        /// </summary>
        /// <param name="actionId">The ID of the action to retrieve.</param>
        /// <returns>A task that represents the asynchronous operation. The task result contains the retrieved action.</returns>
        Task<IAction> GetAction(int actionId);

        /// <summary>
        /// Gets the actions asynchronously.
        /// </summary>
        /// <returns>A task that represents the asynchronous operation. The task result contains a read-only list of actions.</returns>
        Task<IReadOnlyList<IAction>> GetActions();

        /// <summary>
        /// Asynchronously retrieves the current patient.
        /// </summary>
        /// <returns>A task that represents the asynchronous operation. The task result contains the current patient.</returns>
        Task<IPatient> GetCurrentPatient();

        /// <summary>
        /// Asynchronously retrieves the current session.
        /// </summary>
        /// <returns>A task that represents the asynchronous operation. The task result contains the current session.</returns>
        Task<ISession> GetCurrentSession();

        /// <summary>
        /// Asynchronously retrieves the current user.
        /// </summary>
        /// <returns>A task that represents the asynchronous operation. The task result contains the current user.</returns>
        Task<IUser> GetCurrentUser();

        /// <summary>
        /// Asynchronously retrieves the launch information.
        /// </summary>
        /// <returns>A task that represents the asynchronous operation. The task result contains the launch information.</returns>
        Task<ILaunchInfo> GetLaunchInfo();

        /// <summary>
        /// Asynchronously retrieves a read-only list of modules.
        /// </summary>
        /// <returns>A read-only list of modules.</returns>
        Task<IReadOnlyList<IModule>> GetModules();

        /// <summary>
        /// Gets the Noah properties asynchronously.
        /// </summary>
        /// <returns>A task that represents the asynchronous operation. The task result contains the Noah properties.</returns>
        Task<INoahProperties> GetNoahProperties();

        /// <summary>
        /// Gets the sessions for the current patient and all sessions for all other patients.
        /// </summary>
        /// <returns>A task that represents the asynchronous operation. The task result contains a read-only list of sessions.</returns>
        Task<IReadOnlyList<ISession>> GetSessions();

        /// <summary>
        /// Gets the user setup data asynchronously.
        /// </summary>
        /// <returns>A task that represents the asynchronous operation. The task result contains the user setup data.</returns>
        Task<byte[]> GetUserSetupData();

        /// <summary>
        /// Sets the user setup data asynchronously.
        /// </summary>
        /// <param name="setupData">The setup data to set.</param>
        /// <returns>A task that represents the asynchronous operation.</returns>
        Task SetUserSetupData(byte[] setupData);

        /// <summary>
        /// Asynchronously sets the patient by info.
        /// </summary>
        /// <param name="patientInfo">The patient info to set.</param>
        /// <returns>A task that represents the asynchronous operation. The task result contains the result of setting the patient info.</returns>
        Task<SetPatientByInfoResult> SetPatientByInfo(int[] patientInfo);

        /// <summary>
        /// Launches the IMC module asynchronously.
        /// </summary>
        /// <param name="imcModule">The IMC module to launch.</param>
        /// <param name="clientCallbackObject">The client callback object.</param>
        /// <returns>A task that represents the asynchronous operation. The task result contains the result of launching IMC.</returns>
        Task<bool> LaunchIMC(IModule imcModule, object clientCallbackObject);

        /// <summary>
        /// Closes the specified IMC module asynchronously.
        /// </summary>
        /// <param name="imcModule">The IMC module to close.</param>
        Task CloseIMC(IModule imcModule);

        /// <summary>
        /// Accepts or declines to disconnect the callback asynchronously.
        /// </summary>
        /// <param name="accepted">A value indicating whether to accept the callback.</param>
        /// <returns>A task that represents the asynchronous operation.</returns>
        Task AcceptToDisconnectCallBack(bool accepted);

        /// <summary>
        /// Determines whether the callback can switch patients asynchronously.
        /// </summary>
        /// <param name="accepted">A value indicating whether the callback is accepted.</param>
        /// <returns>A task that represents the asynchronous operation.</returns>
        Task CanSwitchPatientCallBack(bool accepted);

        /// <summary>
        /// Occurs when an event is received from the server.
        /// </summary>
        event EventHandler<NoahNotificationEventArgs> EventReceived;

        /// <summary>
        /// Creates a new action.
        /// </summary>
        /// <param name="actionType">The type of action.</param>
        /// <param name="description">The description of the action.</param>
        /// <param name="creationDate">The creation date of the action.</param>
        /// <param name="publicData">The public metadata of the action.</param>
        /// <param name="publicFormat">The format of the public data.</param>
        /// <param name="privateData">The private metadata of the action.</param>
        /// <param name="privateFormat">The format of the private metadata.</param>
        /// <param name="isHidden">Indicates whether the action is hidden. The default value is false.</param>
        /// <returns>The created action.</returns>
        INewAction CreateAction(short actionType, string description, DateTime creationDate, byte[] publicData, int publicFormat, byte[] privateData, int privateFormat, bool isHidden = false);

        /// <summary>
        /// Converts the specified action to the specified format.
        /// </summary>
        /// <param name="action">The action to convert.</param>
        /// <param name="convertToFormat">The format to convert the action to.</param>
        /// <returns>The converted action.</returns>
        Task<IAction> ConvertAction(IAction action, short convertToFormat);
    }
}
