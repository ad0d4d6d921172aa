using System.Runtime.Serialization;

namespace Galmeria.Phoenix.BusinessLogic;

/// <summary>
/// A fitting setting (feature) as the transfer of settings names it.
/// </summary>
[DataContract]
public class Setting
{
    public Setting(string name)
    {
        this.Name = name;
    }

    [DataMember]
    public string Name { get; set; }

    public override string ToString() => this.Name;
}
