namespace Syrora.SoundStudio.Communication.FaultContracts
{
    using System.Runtime.Serialization;

    /// <summary>
    /// This fault is raised when there is no current scene.
    /// </summary>
    [DataContract]
    public class NoCurrentScene
    {
    }
}
