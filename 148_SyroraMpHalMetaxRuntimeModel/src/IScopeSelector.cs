namespace Syrora.MpHal.MetaxRuntimeModel
{
    /// <summary>
    /// Interface to access 'all control vectors of a scope'. Returned from scope's container object, and using it allows
    /// to select control vector variables using control vector definition(s).
    /// </summary>
    public interface IScopeSelector
    {
        /// <summary>
        /// Gets memory view interface using scope enumeration (global, profile...) to select single control vector.
        /// </summary>
        ///
        /// <example>Example is not relevant to this library.</example>
        /// 
        /// <param name="scope"><see cref="ScopeTypes">Scope type.</see></param>
        /// <returns>Logical control vector memory view interface</returns>
        ILogicalControlVectorMemoryView this[ScopeTypes scope] { get; }

        /// <summary>
        /// Gets memory view interface using scope number as key to select single control vector.
        /// </summary>
        ///
        /// <example>Example is not relevant to this library.</example>
        ///
        /// <param name="scopeKey">Key of the scope (control vector major group)</param>
        /// <returns>Logical control vector memory view interface</returns>
        ILogicalControlVectorMemoryView this[int scopeKey] { get; }

        /// <summary>
        /// Gets memory view interface using scope enumeration (global, profile...) and record
        /// name to represent the control vector key as key to select single control vector.
        /// </summary>
        ///
        /// <example>Example is not relevant to this library.</example>
        /// 
        /// <param name="scope">Scope type</param>
        /// <param name="scopeRecord">Scope record of the control vector (i.e. configuration name)</param>
        /// <returns>Logical control vector memory view interface</returns>
        ILogicalControlVectorMemoryView this[ScopeTypes scope, string scopeRecord] { get; }

        /// <summary>
        /// Gets memory view interface using scope number and record
        /// number (control vector key) as key to select single control vector.
        /// </summary>
        ///
        /// <example>Example is not relevant to this library.</example>
        /// 
        /// <param name="scopeKey">Key of the scope (control vector major group)</param>
        /// <param name="scopeRecordKey">Record key of the control vector (i.e. configuration number)</param>
        /// <returns>Logical control vector memory view interface</returns>
        ILogicalControlVectorMemoryView this[int scopeKey, int scopeRecordKey] { get; }
    }
}
