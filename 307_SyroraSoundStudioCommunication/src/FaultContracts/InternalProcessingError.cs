namespace Syrora.SoundStudio.Communication.FaultContracts
{
    using System.Runtime.Serialization;

    /// <summary>
    /// This is technical fault on the server side (i.e. something wrong thrown)
    /// </summary>
    [DataContract]
    public class InternalProcessingError
    {
    }
}
