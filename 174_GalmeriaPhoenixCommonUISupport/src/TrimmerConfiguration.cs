namespace Galmeria.Phoenix.CommonUI.Support
{
    /// <summary>
    /// This class holds information about the name and functionality of the trimmer.
    /// It should be used as a member of the trimmer based hierarchical UI items.
    /// </summary>
    public class TrimmerConfiguration
    {
        /// <summary>
        /// Gets or sets the full name of the trimmer in the format of &lt;Device&gt;/&lt;Unit&gt;/&lt;Program&gt;/&lt;TrimmerName&gt;.
        /// Please not that the program is optional so e.g. &lt;MasterHearing&gt;/&lt;Volume&gt;/&lt;/&gt;/&lt;MainTrimmer1&gt;/ can be used in for a non-program trimmer.
        /// Obs.: starting forward slash is not needed in the string value as all paths are to be assumed to be relative from the root trimmer node.
        /// </summary>
        public string FullTrimmerName { get; set; }

        /// <summary>
        /// Gets or sets the expected name of the trimmer.
        /// This will also be the Key/Id of the UIDataItem holding the trimmer configuration.
        /// The CollapsedTrimmerName is will be it used to send trimmer value changes to the instrument. 
        /// </summary>
        public string TrimmerName { get; set; }

        /// <summary>
        /// Gets or sets the expected collapsed name of the trimmer.
        /// Please note that this name is mainly to be used if there is another identical named trimmer one step above the current one in the trimmer tree.
        /// After the trimmer tree has been uncollapsed this name will be used when communicating with the instrument.
        /// Please also note that this name must have the same Id pattern as the TrimmerName.
        /// </summary>
        public string CollapsedTrimmerName { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the trimmer and thus the UI Data represented by it can be excluded from the UI data tree and thus be unavailable for the VPU framework.
        /// </summary>
        public bool CanBeHidden { get; set; }

        /// <summary>
        /// Gets or sets a value coercing the value received from the trimmer.
        /// The number of values parsed into the Func is equal to the depth of the current trimmer value.
        /// E.g. if the Func is able to parse an int value the it will attempt to coerce a trimmer with a value structured as "100" (depth=1) but will ignore one structured as "200 250" (depth=2).
        /// </summary>
        public TrimmerValueCoercer ValueCoercer { get; set; } = DefaultValueCoercer;

        /// <summary>
        /// Attempts to parse the first value in the nested value list.
        /// </summary>
        /// <param name="input">a single dimensional array of loosely typed values.</param>
        /// <returns>the first item in the input array if it is not empty or null, null otherwise.</returns>
        private static object DefaultValueCoercer(object[] input)
        {
            // An empty array yields null; a null array throws, since Length is read directly.
            return input.Length == 0 ? null : input[0];
        }
    }
}
