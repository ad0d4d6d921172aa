using System;

namespace Syrora.MpHal.HiidTransformationEngine.HiidInterfaceDefinitions
{
    /// <summary>
    /// Describes one diet entry of the memory layout.
    /// </summary>
    internal class DietEntryDefinition
    {
        /// <summary>
        /// Fixed and Resident are independent flags; the code sets no rule between them.
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// Value expected to be a string of Type UInt64.
        /// </summary>
        public string Key { get; set; }
        /// <summary>
        /// Defines if the dietentry is fixed in runtime. Implies XBLE=False
        /// </summary>
        public bool Fixed { get; set; }
        /// <summary>
        /// Defines if part of the memory is considered XBLE-resident. Implies XBLE=True
        /// </summary>
        public bool Resident { get; set; }
        /// <summary>
        /// Defines if the dietentry is a collection of xble entries.
        /// </summary>
        public bool IsXbleEntry { get; set; }


    }
}
