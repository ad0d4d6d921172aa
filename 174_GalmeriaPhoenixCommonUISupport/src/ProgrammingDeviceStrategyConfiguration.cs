using System;
using System.Xml.Serialization;

namespace Galmeria.Phoenix.CommonUI.Support
{
    /// <summary>
    /// This class is stored as XML serialized object.
    ///
    /// Example: `<ProgrammingDeviceStrategyConfiguration xmlns:xsi="http://www.w3.org/2001/XMLSchema-instance" xmlns:xsd="http://www.w3.org/2001/XMLSchema" HandlesProgrammingDeviceStrategy="true" />`
    /// </summary>
    [Serializable]
    public class ProgrammingDeviceStrategyConfiguration
    {
        /// <summary>
        /// When this property is set to true, it is assumed that the customer specific supplied configuration will handle programming-device strategy related things.
        /// </summary>
        [XmlAttribute]
        public bool HandlesProgrammingDeviceStrategy { get; set; }
    }
}
