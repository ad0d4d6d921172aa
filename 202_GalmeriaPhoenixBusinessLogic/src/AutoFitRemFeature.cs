using System.Runtime.Serialization;
using Galmeria.Phoenix.DataDictionary;

// ReSharper disable once CheckNamespace
namespace Galmeria.Phoenix.BusinessLogic
{
    /// <summary>
    /// Object containing the value of a single REM feature.
    /// </summary>
    [DataDictionary(Type = "Data", DataSensitivity = Sensitivity.None, Service = ServiceName.Godzilla)]
    [SessionDataContract, DataContract]
    public class AutoFitRemFeature
    {
        /// <summary>
        /// Gets or sets the name of the value.
        /// </summary>
        [DataMember(Order = 10)]
        [DataDictionary(ValidFrom = Release.Version_20_2, Comment = "Name of Data contents")]
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the value of a REM feature.
        /// </summary>
        [DataMember(Order = 20)]
        [DataDictionary(ValidFrom = Release.Version_20_2)]
        public string Value { get; set; }

        /// <summary>
        /// Copies this instance.
        /// </summary>
        /// <returns>AutoFitRemFeature.</returns>
        public AutoFitRemFeature Copy() => new AutoFitRemFeature
        {
            Name = Name,
            Value = Value,
        };
    }
}
