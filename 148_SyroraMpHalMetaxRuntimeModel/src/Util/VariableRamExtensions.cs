/*
 * Makes RAM copies of Flash and NvRam variables and keeps control items and the region variables
 * they select in step in RAM. The record and state selection entry points find a control vector or
 * a single control item, and CopyControlItemToRamInternal then copies the newly selected region's
 * variables into RAM or clears the RAM variables of the current selection, writes the RAM control
 * item and returns every variable it touched. Selections travel as IGenericValueElement key/value
 * pairs, where a value of -1 means nothing is selected. Each copy is a new Variable built from the
 * definition's Prototype over a target storage collection, with values copied into it.
 */
namespace Syrora.MpHal.MetaxRuntimeModel.Util;
using System;
using System.Collections.Generic;
using System.Linq;
using Syrora.MpHal.MetaxRuntimeModel;

/// <summary>
/// Provides extension methods for creating copies located in RAM.
/// </summary>
public static class VariableRamExtensions
{
    internal static IEnumerable<IVariable> CopyControlVectorToRam(this IControlVector controlVectorNvRam, IMemoryMapContainer container)
    {
        // The result includes the per-item region copies and, when present, a RAM copy of the
        // vector's pointer.
        return CopyControlVectorToRamInternal(controlVectorNvRam, container);
    }

    /// <summary>
    /// Returns a RAM copy of the variable using its own storage.
    /// </summary>
    /// <param name="variable">Variable instance.</param>
    /// <returns>A copy of the variable using in-RAM storage.</returns>
    /// <remarks>Supports only variables that are located in Flash.</remarks>
    public static IVariable CopyToRam(this IVariable variable)
    {
        // The cast throws InvalidCastException for variables that are not IInternalVariable. The
        // copy reuses the variable's own storage collection but is built on the prototype
        // definition.
        var intVariable = (IInternalVariable)variable;
        return intVariable.CopyToRam(intVariable.StorageCollection);
    }

    /// <summary>
    /// Returns a RAM copy of the variable using its own storage.
    /// </summary>
    /// <param name="variables">Variable instance.</param>
    /// <returns>A copy of the variable using in-RAM storage.</returns>
    /// <remarks>Supports only variables that are located in Flash.</remarks>
    public static IEnumerable<IVariable> CopyToRam(this IEnumerable<IVariable> variables)
    {
        // ToList makes all copies at once rather than on every enumeration of the result.
        return variables.Select(v => v.CopyToRam()).ToList();
    }

    /// <summary>
    /// Returns a RAM copy of the variable using a target storage.
    /// </summary>
    /// <param name="variables">Variable instance.</param>
    /// <param name="destination">Memory map container</param>
    /// <returns>A copy of the variable using in-RAM storage.</returns>
    /// <remarks>Supports only variables that are located in Flash.</remarks>
    public static IEnumerable<IVariable> CopyToRam(this IEnumerable<IVariable> variables, IMemoryMapContainer destination)
    {
        ArgumentNullException.ThrowIfNull(destination);
        // Only the internal container exposes the storage collection the copies are written into,
        // so any other implementation is rejected.
        if (destination is not IInternalMemoryMapContainer intDestination)
        {
            throw new ArgumentException("Wrong type", nameof(destination));
        }

        var destinationStorage = intDestination.StorageCollection;
        // Variables without a prototype or whose locator kind is not File are dropped without
        // error, so the result can be shorter than the input. Cast throws if an element is not
        // IInternalVariable.
        var addedVariables = variables
            .Cast<IInternalVariable>()
            .Where(variable => variable.Definition.Prototype != null 
                            && variable.Definition.GetLocator().Kind == LocatorType.File)
            .Select(variable => variable.CopyToRam((IVariableValueStorageCollection)destinationStorage))
            .ToList();

        return addedVariables;
    }

    /// <summary>
    /// Returns the control key and value of the variable.
    /// </summary>
    /// <param name="variable">Variable instance.</param>
    /// <returns>Key and value element.</returns>
    public static IGenericValueElement ExtractControlKeyValueElement(this IVariable variable)
    {
        // -1 stands for no value. Convert.ToInt32 rounds a double to the nearest integer, with
        // halves going to the even one, so 2.5 becomes 2 and 3.5 becomes 4.
        var value = variable.HasValue() ? Convert.ToInt32(variable.ToPrimValue()) : -1;
        if (variable is IInternalVariable internalVariable)
        {
            var definition = internalVariable.Definition;

            if (definition.VariableType.HasFlag(VariableTypes.Control))
            {
                // A RAM control variable takes its key from its own parent. Any other control
                // variable takes it from its prototype's parent, and the key is null when there is
                // no prototype.
                var key = definition.MemoryTypes.HasFlag(MemoryTypes.Ram)
                    ? definition.Parent.Key
                    : definition.Prototype?.Parent.Key;

                var keyValue = new RegionKey { Key = key, Value = value };
                return keyValue;
            }
        }

        // Non-control or non-internal variables keep the value but carry a null key.
        return new EmptyKeyValueElement(value);
    }

    /// <summary>
    /// Returns a <see cref="ControlVectorActivationInfo"/> with values copied from <paramref name="variable"/>.
    /// </summary>
    /// <param name="variable">A control vector item.</param>
    /// <returns>An instance of <see cref="ControlVectorActivationInfo"/>> that contains all values copied from <paramref name="variable"/>.</returns>
    public static ControlVectorActivationInfo ToControlVectorActivationInfo(this IVariable variable)
    {
        var intVariable = variable as IInternalVariable ??
                          throw new InvalidCastException(
                              nameof(ToControlVectorActivationInfo) +
                              " only accepts variables that implement IInternalVariable behind the scenes");

        // The locator is requested with activate set to true, which decides which locator type is
        // returned and so which branch below runs.
        var locator = intVariable.Definition.GetLocator(null, true);
        // The unboxing cast requires the boxed value to be exactly a double and truncates toward
        // zero, so 2.7 gives 2, unlike the rounding in ExtractControlKeyValueElement.
        var info = new ControlVectorActivationInfo { Value = (int)(double)variable.ToPrimValue() };

        // A RAM activation locator supplies the pointer and start addresses. A scope record
        // selection locator supplies only the key. Any other locator ends in the exception below.
        if (locator is ControlVectorActivationRamLocator ramLocator)
        {
            info.PointerAddress = ramLocator.PointerAddress;
            info.StartAddress = ramLocator.StartAddress;
            return info;
        }
        
        if (locator is ScopeRecordSelectionRamLocator recordSelectionRamLocator)
        {
            info.Key = recordSelectionRamLocator.ScopeKey;
            return info;
        }

        throw new InvalidOperationException(
            nameof(ToControlVectorActivationInfo) +
            " only accepts variables that have a locator of type ControlVectorActivationRamLocator or ScopeRecordSelectionRamLocator");
    }

    /// <summary>
    /// Returns a <see cref="RegionActivationInfo"/> with values copied from <paramref name="variable"/>.
    /// </summary>
    /// <param name="variable">A control vector item.</param>
    /// <returns>An instance of <see cref="RegionActivationInfo"/>> that contains all values copied from <paramref name="variable"/>.</returns>
    public static RegionActivationInfo ToRegionActivationInfo(this IVariable variable)
    {
        var intVariable = variable as IInternalVariable ??
                          throw new InvalidCastException(
                              nameof(ToRegionActivationInfo) +
                              " only accepts variables that implement IInternalVariable behind the scenes");

        // Value follows the same -1 rule for no value as ExtractControlKeyValueElement.
        var info = new RegionActivationInfo
        {
            Path = intVariable.Definition.Path,
            Value = intVariable.HasValue() ? Convert.ToInt32(intVariable.ToPrimValue()) : -1
        };

        return info;
    }

    /// <summary>
    /// Returns a corresponding RAM only variable of a NvRamOnly variable.
    /// </summary>
    /// <param name="nvRamVariable">NvRamOnly variable instance.</param>
    /// <returns>Variable instance.</returns>
    public static IVariable GetRamVariable(this IVariable nvRamVariable)
    {
        // The variable must carry the NvRam flag and must not carry NvRamOnly. Both checks run
        // before the cast.
        if (!nvRamVariable.MemoryTypes.HasFlag(MemoryTypes.NvRam))
        {
            throw new ArgumentException("Must be a NvRam variable");
        }

        if (nvRamVariable.MemoryTypes.HasFlag(MemoryTypes.NvRamOnly))
        {
            throw new ArgumentException("Cannot be a NvRamOnly variable");
        }

        var intVar = (IInternalVariable)nvRamVariable;
        // The RAM counterpart is the prototype definition placed over the same storage collection,
        // so no values are copied here.
        var variable = new Variable(intVar.Definition.Prototype, intVar.StorageCollection);

        return variable;
    }

    internal static string? ConvertBootRecordKeyToEnum(this IMemoryMapContainer container, int bootRecordKey)
    {
        // The general scope pointer's converter maps the boot record key to an enum name. Null
        // comes back when that pointer is not an internal variable.
        var pointerVariable = container.Scope[ScopeTypes.General].ControlVector.Pointer.PointerVariable;
        if (pointerVariable is IInternalVariable internalVariable)
        { 
            return internalVariable.Definition.Converter.TryPrimToEnum(bootRecordKey);
        }

        return null;
    }

    internal static IEnumerable<IVariable> SetRecordSelectionInRam(int scopeKey, int recordKey,
        IMemoryMapContainer container)
    {
        var internalContainer = (IInternalMemoryMapContainer)container;
        // The control vector of the selected scope and record is reconciled into RAM first.
        var ownScopedControlVectorNvRam = internalContainer.Scope[scopeKey, recordKey].ControlVector;
        var copiedControlVector = CopyControlVectorToRamInternal(ownScopedControlVectorNvRam, container);

        // For scope keys 1 and 3, the NvRam pointer of the scope one level up is set in place to
        // the record key and added to the result. For example, scopeKey 3 with recordKey 5 sets
        // scope 2's pointer to 5.
        if (scopeKey == 1 || scopeKey == 3)
        {
            var upperScopePointerNvRam = container.Scope[scopeKey -  1].ControlVector.Pointer.PointerVariable;
            upperScopePointerNvRam.SetPrimValue(recordKey);
            copiedControlVector.Add(upperScopePointerNvRam);
        }

        return copiedControlVector;
    }

    internal static IEnumerable<IVariable> SetStateSelectionInRam(int effectKey, int stateKey,
        IMemoryMapContainer container)
    {
        var internalContainer = (IInternalMemoryMapContainer)container;
        // The control item for the effect is wrapped over the container's storage, and the
        // requested state becomes the new key/value passed to the shared reconcile step.
        var controlItemDefinition = internalContainer.DefinitionContainer.Control.SelectControlItemDefinition(effectKey);
        var controlItemNvRam = new Variable(controlItemDefinition.VariableDefinition, internalContainer.StorageCollection);
        var newControlItemKeyValue = new RegionKey { Key = effectKey, Value = stateKey };

        var copiedControlItem = CopyControlItemToRamInternal(newControlItemKeyValue, controlItemNvRam, container);

        return copiedControlItem;
    }

    private static List<IVariable> CopyControlVectorToRamInternal(IControlVector controlVectorNvRam, IMemoryMapContainer container)
    {
        var copies = new List<IVariable>();

        // For each item, the NvRam key/value is the desired selection and its RAM counterpart is
        // the variable that gets updated.
        foreach (var controlVectorItem in controlVectorNvRam.ControlItems)
        {
            var controlItemVariable = controlVectorItem.ControlVariable;
            var newControlItemKeyValue = controlItemVariable.ExtractControlKeyValueElement();
            var controlItemRamVariable = controlItemVariable.GetRamVariable();

            var copiedControlVector = CopyControlItemToRamInternal(newControlItemKeyValue, controlItemRamVariable, container);
            copies.AddRange(copiedControlVector);
        }

        // The pointer copy is appended after all the control items.
        if (controlVectorNvRam.Pointer != null)
        {
            copies.Add(controlVectorNvRam.Pointer.PointerVariable.CopyToRam());
        }

        return copies;
    }

    private static List<IVariable> CopyControlItemToRamInternal(IGenericValueElement newControlItemKeyValue, IVariable controlItemRamVariable, IMemoryMapContainer container)
    {
        var copies = new List<IVariable>();
        // The current RAM selection is read before anything changes, so its region can still be
        // found and cleared.
        var currentControlItemKeyValue = controlItemRamVariable.ExtractControlKeyValueElement();

        // A negative value, normally -1, means no selection: the current region is cleared and the
        // control item is emptied.
        if (newControlItemKeyValue.Value > -1)
        {
            var selectedRegionVariables = container.SelectRegionInstanceVariables(newControlItemKeyValue);
                
            // If the new selection has no region variables, the currently selected RAM variables
            // are cleared instead of copied. When new variables are copied, the old selection is
            // left as it is.
            if (selectedRegionVariables.Any())
            {
                var copiedVariables = CopyRegionVariablesToRam(selectedRegionVariables);
                copies.AddRange(copiedVariables);
            }
            else
            {
                var clearedVariables = ClearRegionVariablesInRam(currentControlItemKeyValue, container);
                copies.AddRange(clearedVariables);
            }

            // The control item is written only after its region has been handled, so
            // ClearRegionVariablesInRam above still sees the old selection.
            controlItemRamVariable.SetPrimValue(newControlItemKeyValue.Value);
        }
        else 
        {
            var clearedVariables = ClearRegionVariablesInRam(currentControlItemKeyValue, container);
            copies.AddRange(clearedVariables);

            controlItemRamVariable.Clear();
        }

        // The control item itself always comes last in the returned list.
        copies.Add(controlItemRamVariable);

        return copies;
    }

    private static IEnumerable<IVariable> CopyRegionVariablesToRam(IEnumerable<IVariable> regionNvRamVariables)
    {
        // This is a lazy iterator: the copies are made only when AddRange enumerates it.
        foreach (var nvRamVariable in regionNvRamVariables)
        {
            var ramVariable = nvRamVariable.CopyToRam();
            yield return ramVariable;
        }
    }

    private static IEnumerable<IVariable> ClearRegionVariablesInRam(IGenericValueElement controlItemRamKeyValue, IMemoryMapContainer container)
    {
        // The clearing is also lazy, so nothing is cleared until the caller enumerates the result.
        // The callers above do this at once with AddRange, before the control item is changed.
        var currentSelectedRegionVariables = container.SelectRegionInstanceVariables(controlItemRamKeyValue);

        foreach (var currentVariable in currentSelectedRegionVariables)
        {
            var variableInRam = currentVariable.GetRamVariable();
            variableInRam.Clear();
            yield return variableInRam;
        }
    }

    private static IVariable CopyToRam(this IInternalVariable variable, IVariableValueStorageCollection destination)
    {
        ArgumentNullException.ThrowIfNull(destination);

        // Only variables with a prototype can be copied to RAM. Callers of the public overload
        // that takes a container filter these out beforehand, while the other overloads reach this
        // exception.
        if (variable.Definition.Prototype == null)
        {
            throw new ArgumentException("The variable does not have a prototype", nameof(variable));
        }

        var clone = new Variable(variable.Definition.Prototype, destination);
        // The values are copied from the source into the clone. The clone's storage is the
        // destination collection passed in.
        variable.CopyTo(clone);
        return clone;
    }

    /// <summary>
    /// Stands for a value that has no region key, used for non-control variables.
    /// </summary>
    private class EmptyKeyValueElement : IGenericValueElement
    {
        public int Value { get; set; }
        public int? Key => null;
        internal EmptyKeyValueElement(int value)
        {
            Value = value;
        }
    }
}
