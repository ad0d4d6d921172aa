namespace Syrora.MpHal.MetaxRuntimeModel
{
    /// <summary>
    /// Definition of a program cycle configuration.
    /// </summary>
    internal interface IProgramCycleConfigDefinition
    {
        /// <summary>
        /// Gets the key of the <see cref="ProgramCycleControlDefinition"/> this cycle configuration has been defined for.
        /// </summary>
        int? ParentKey { get; }

        /// <summary>
        /// Gets the value of value for the configuration.
        /// </summary>
        int? Value { get; }
    }
}
