namespace Galmeria.Phoenix.BusinessLogic
{
    /// <summary>
    /// Defines the length of wire/tube that connects the speaker of a receiver-in type hearing instrument to the ear-tips.
    /// </summary>
    public enum WireLength
    {
        /// <summary>
        /// When no wire/tube is available – anything other than RIE/RIC type hearing instruments/earmolds
        /// </summary>
        NotAvailable = -1,

        /// <summary>
        /// When finer test-box adjustments are needed in the context of a receiver-in-canal/receiver-in-ear type hearing instrument, or a CIC, for instance.
        /// </summary>
        Zero = 0,

        /// <summary>
        /// The shorter length is represented by “0”
        /// </summary>
        One = 1,

        /// <summary>
        /// Corresponds to the medium length.
        /// </summary>
        Two = 2,

        /// <summary>
        /// Provide this value if you are using a RIE/RIC type of hearing instrument/earmold but you are not sure
        /// of which of the available lengths should be used.
        /// </summary>
        Three = 3,

        /// <summary>
        /// The longest wire possible is represented by 9”
        /// </summary>
        Four = 4,

        /// <summary>
        /// Please refer the macros for exact mapping input- output
        /// </summary>
        Five = 5,

        // Other names the callers use; those with a number of their own are not shown to be NotAvailable.
        Invalid = 201,
        Inapplicable = 202,
        // Names other callers use
        Undefined = 203,
        None = Zero,
        Short = One,
        Medium = Two,
        Long = Three,
        CrossFit = Four,
        Bolt = Five,
        NotSupported = 204,
        // Names 214's AutoFit half uses.
        Unknown = 200,
    }
}
