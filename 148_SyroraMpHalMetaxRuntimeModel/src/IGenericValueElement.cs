namespace Syrora.MpHal.MetaxRuntimeModel
{
    /// <summary>
    /// Base for item- and pointer interface. Also used as signature within control vector interface to select control vector's variables.
    /// </summary>
    public interface IGenericValueElement
    {
        /// <summary>
        /// Gets or sets the value of a control variable (numeric type)
        /// </summary>
        int Value { get; set; }

        /// <summary>
        /// Gets the key of a control variable (numeric type)
        /// </summary>
        int? Key { get; }
    }
}
