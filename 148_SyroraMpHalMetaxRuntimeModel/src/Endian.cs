namespace Syrora.MpHal.MetaxRuntimeModel
{
    /// <summary>
    /// Defines the endianess (big, little) of externally mastered RAM (that is, RAM or banks with a big word size).
    /// </summary>
    public enum Endian
    {
        /// <summary>
        /// Big is zero, so it is the default for an unset field.
        /// </summary>
        Big = 0,
        Little = 1,
    }
}
