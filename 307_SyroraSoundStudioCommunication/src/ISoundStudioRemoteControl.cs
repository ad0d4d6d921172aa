namespace Syrora.SoundStudio.Communication
{
    using System;
    using System.ServiceModel;
    using Syrora.SoundStudio.Communication.FaultContracts;

    /// <summary>
    /// Represents the communication gateway to the client
    /// </summary>
    [ServiceContract]
    public interface ISoundStudioRemoteControl
    {
        /// <summary>
        /// Pauses the current scene.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(InternalProcessingError))]
        [FaultContract(typeof(NoCurrentScene))]
        void PauseCurrent();

        /// <summary>
        /// Plays the current scene.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(InternalProcessingError))]
        [FaultContract(typeof(NoCurrentScene))]
        void PlayCurrent();

        /// <summary>
        /// Plays a scene by id.
        /// </summary>
        /// <param name="sceneId">The scene id.</param>
        [OperationContract]
        [FaultContract(typeof(InvalidSceneId))]
        [FaultContract(typeof(InternalProcessingError))]
        void PlayScene(Guid sceneId);
    }
}
