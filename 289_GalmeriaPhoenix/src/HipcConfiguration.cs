namespace Galmeria.Phoenix
{
    using System;
    using System.Diagnostics;
    using System.Linq;
    using System.Runtime.Serialization;
    using Syrora.MpConfig;
    using Galmeria.Phoenix.DataDictionary;

    /// <summary>
    /// Acousto electrical settings used for hearing devices.
    /// </summary>
    [DebuggerDisplay("{this.ToString().Replace(\"\\n\", \" \")}")]
    [DebuggerTypeProxy(typeof(HipcConfigurationDebugProxy))]
    [DataContract]
    [SessionDataContract]
    [DataDictionary(Type = "Data", Service = "Godzilla", DataSensitivity = Sensitivity.NonPersonalData)]
    public class HipcConfiguration
    {
        /// <summary>
        /// Gets or sets the configured properties.
        /// </summary>
        [DataMember(Order = 10)]
        [DataDictionary(ValidFrom = "22.1", Comment = "VectorProperty removed. Investigation results still hold")]
        public PropertyBase[] Properties { get; set; }


        /// <summary>
        /// Create a new <see cref="HipcConfiguration"/> as a clone of this.
        /// </summary>
        /// <returns>The newly created object as a clone of this</returns>
        public HipcConfiguration Copy()
        {
            var result = new HipcConfiguration();
            // Each property is copied through its own Copy, so the result shares no property
            // objects; a null array stays null.
            result.Properties = this.Properties?.Select(x => x.Copy()).ToArray();
            return result;
        }

        /// <inheritdoc/>
        public override string ToString()
        {
            if (this.Properties == null)
            {
                // A null property list prints as an empty string, not "null".
                return "";
            }

            // One property per line, each in its own Name=Value form.
            return string.Join(
                Environment.NewLine,
                this.Properties.Select(p => p.ToString()));
        }
    }
}
