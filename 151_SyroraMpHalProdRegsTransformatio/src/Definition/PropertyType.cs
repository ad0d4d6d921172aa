namespace Syrora.MpHal.ProdRegsTransformationEngine.Definition
{
    /// <summary>
    /// Name holds the type string from the XML; the parser derives Format and Kind from it.
    /// </summary>
    public class PropertyType
    {
        public string Name { get; set; }

        /// <summary>
        /// Gets or Sets the FormatType of the Feature data.
        /// </summary>
        public FormatType Format { get; set; }

        /// <summary>
        /// Gets or Sets the KindType of the Feature data.
        /// </summary>
        public KindType Kind { get; set; }
    } 
}
