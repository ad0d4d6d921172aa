namespace Syrora.MpHal.ChipService.RemoteAssistance.DTO
{
    /// <summary>
    /// DTO for a chip parameter
    /// </summary>
    public class ChipParameterDTOv1
    {
        /// <summary>
        /// Path of the paramter
        /// </summary>
        public string? Path { get; set; }
        /// <summary>
        /// Scope of the parameter
        /// </summary>
        public string? Scope { get; set; }
        /// <summary>
        /// ScopeRecord of the parameter
        /// </summary>
        public string? ScopeRecord { get; set; }
        /// <summary>
        /// Type of the parameter value
        /// eg. System.Int32
        /// </summary>
        public string? ParameterType { get; set; }
        /// <summary>
        /// Current value of the paramater
        /// Can be a primitive, an array or a custom array
        /// </summary>
        public object Value { get; set; } = default!;
        /// <summary>
        /// Optional format information
        /// Used to display the value in a specific way
        /// </summary>
        public ValueFormatDTOv1? Format { get; set; }
    }
}
