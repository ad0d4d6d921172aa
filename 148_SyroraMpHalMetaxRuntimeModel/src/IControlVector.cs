namespace Syrora.MpHal.MetaxRuntimeModel
{
    using System.Collections.Generic;

    /// <summary>
    /// Base control vector interface. Includes signature to select variables.
    /// </summary>
    public interface IControlVector : IEnumerable<IGenericValueElement>
    {
        /// <summary>
        /// Gets or sets the value of a control variable.
        /// </summary>
        /// <param name="name">Name of the control variable whose value is returned or set.</param>
        int this[string name] { get; set; }

        /// <summary>
        /// Gets scope of the control vector.
        /// </summary>
        ScopeTypes Scope { get; }

        /// <summary>
        /// Gets record of the control vector. It is the name of the configuration and represents it within the scope.
        /// </summary>
        string Record { get; }

        /// <summary>
        /// Gets the key of the control vector, unique within the scope.
        /// </summary>
        int? Key { get; }

        /// <summary>
        /// Gets the value of the control vector, representing the configuration itself. Unique within the scope.
        /// </summary>
        int? Value { get; }

        /// <summary>
        /// Gets the control-, auxiliary- and filler definitions of the control vector.
        /// </summary>
        ICollection<IControlVectorItem> ControlItems { get; }

        /// <summary>
        /// Gets the control-, auxiliary- and filler definitions of the control vector.
        /// </summary>
        ICollection<IControlVectorAuxiliaryItem> AuxiliaryItems { get; }

        /// <summary>
        /// Gets the control-, auxiliary- and filler definitions of the control vector.
        /// </summary>
        ICollection<IControlVectorFillerItem> FillerItems { get; }

        /// <summary>
        /// Gets the pointer variable definition of the control vector.
        /// </summary>
        IControlVectorPointer Pointer { get; }

        /// <summary>
        /// Gets the pointer value of the control vector.
        /// </summary>
        int? PointerValue { get; }

        /// <summary>
        /// Gets the access code of the control vector.
        /// </summary>
        int AccessCode { get; }

        /// <summary>
        /// Gets the runtime key of the runtime configuration this configuration points to.
        /// </summary>
        int? PointerTargetRecordKey { get; }

        /// <summary>
        /// Select the control variable with the specified path.
        /// This method gives REW access to control variables that are linked as control items (i.e. inside
        /// <figure type="xml">
        ///     <![CDATA[
        ///         <configuration_data type="number" value="1">
        ///             <range_specifier type="string" value="range_specific"/>
        ///             <runtime_range type="number" value="7"/>
        ///             <fitting_range type="number" value="2"/>
        ///         </configuration_data>
        /// ]]>
        /// </figure>).
        /// Also handles the magic nested configuration names ('configuration_data-related node names still pending magic naming elimination).
        /// The function performs implicit access code stripping.
        ///
        /// Also allows filler and auxiliary variables to be selected.
        /// </summary>
        /// <param name="name">Name of the control variable that needs to be returned.</param>
        /// <returns>The selected <see cref="IVariable"/> variable.</returns>
        /// <exception cref="KeyNotFoundException">Variable not found by path.</exception>
        IVariable GetControlVariable(string name);
    }
}
