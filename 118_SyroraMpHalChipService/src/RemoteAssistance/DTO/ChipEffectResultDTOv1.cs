namespace Syrora.MpHal.ChipService.RemoteAssistance.DTO
{
    /// <summary>
    /// DTO for a chip effect result
    /// </summary>
    public class ChipEffectResultDTOv1
    {
        /// <summary>
        /// Name of the effect
        /// </summary>
        public string? Name { get; set; }
        /// <summary>
        /// Region filter used
        /// </summary>
        public string? Region { get; set; }
        /// <summary>
        /// Scope filter used
        /// </summary>
        public string? Scope { get; set; }
        /// <summary>
        /// ScopeRecord filter used
        /// </summary>
        public string? ScopeRecord { get; set; }
        /// <summary>
        /// The parametertype of the value
        /// </summary>
        public string? ParameterType { get; set; }
        /// <summary>
        /// Current or "steady state" of the effect
        /// </summary>
        public object Value { get; set; } = default!;
    }
}
