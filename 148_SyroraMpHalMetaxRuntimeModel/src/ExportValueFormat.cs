namespace Syrora.MpHal.MetaxRuntimeModel
{
    /// <summary>
    /// Export value format 
    /// </summary>
    public enum ExportValueFormat
    {
        /// <summary>
        /// Simple is zero and is the default used by the export methods.
        /// </summary>
        Simple,
        Enriched,
        EnrichedQueryable,
    }
}
