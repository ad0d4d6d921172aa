namespace Syrora.SoundStudio.Communication.FaultContracts
{
    using System.Runtime.Serialization;

    /// <summary>
    /// This fault is raised when the requested scene does not exist.
    /// </summary>
    [DataContract]
    public class InvalidSceneId
    {
    }
}
