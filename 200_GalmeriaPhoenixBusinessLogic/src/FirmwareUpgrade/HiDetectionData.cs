using System.Runtime.Serialization;

namespace Galmeria.Phoenix.BusinessLogic.FirmwareUpgrade
{
    /// <summary>
    /// What the detection found out about one instrument before its firmware upgrade.
    /// </summary>
    [DataContract]
    public class HiDetectionData
    {
    }
}
