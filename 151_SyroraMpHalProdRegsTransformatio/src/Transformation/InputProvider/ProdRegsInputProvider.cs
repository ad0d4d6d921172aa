/*
 * Serves ProdRegs parameter values to resolver delegates from a value lookup, split into one
 * general scope and a set of program scopes, each tied to a program slot and a template. A program
 * lookup finds the scope of the slot being processed and falls back to the inherit slot when the
 * key is absent. HasInputSource checks in advance that the scopes those lookups need exist. Both
 * scope sources are fetched once, at construction.
 */
namespace Syrora.MpHal.ProdRegsTransformationEngine.Transformation.InputProvider
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using Syrora.MpHal.ProdRegsTransformationEngine.Definition;
    using Syrora.MpHal.ProdRegsTransformationEngine.ProductRegistry;
    using Syrora.MpHal.ProdRegsTransformationEngine.Transformation.Plan;

    internal class ProdRegsInputProvider(IValueLookup prodRegsValueLookup)
    {
        /// <summary>
        /// Field initializers run in declaration order, so this null check fires before
        /// GetProgramScopes is called on the next field.
        /// </summary>
        private readonly IParameterScope generalScope =
            (prodRegsValueLookup ?? throw new ArgumentNullException(nameof(prodRegsValueLookup))).GetGeneralScope();

        private readonly IEnumerable<IProgramParameterScope> programScopes = prodRegsValueLookup.GetProgramScopes();

        public object SelectGeneralParameter(ParameterKey key)
        {
            var gotLookupValue = this.generalScope.TryGetValue(key, out var lookupValue);
            if (!gotLookupValue)
            {
                throw new ArgumentOutOfRangeException(nameof(key), "Could not find " + key);
            }

            return lookupValue;
        }

        public object SelectProgramParameter(ParameterKey key, ProgramSlotInfo sourceProgramInfo)
        {
            // The first scope with a matching slot is used. A slot with no scope throws, even when
            // an inherit slot is set.
            var factoryProgramParameterScope = this.programScopes.FirstOrDefault(
                programScope => programScope.ProgramSlot == sourceProgramInfo.ProdRegsProgramSlot);
            if (factoryProgramParameterScope == null)
            {
                throw new InvalidOperationException(
                    "There is no Program assigned to slot=" + sourceProgramInfo.ProdRegsProgramSlot);
            }

            var gotLookupValue = factoryProgramParameterScope.TryGetValue(key, out var lookupValue);

            // The inherit slot is tried only when the own slot lacks the key, so own values
            // override inherited ones. An inherit slot that is named but has no scope throws.
            if (!gotLookupValue && sourceProgramInfo.InheritSlot != null)
            {
                factoryProgramParameterScope = this.programScopes.FirstOrDefault(
                    programScope => programScope.ProgramSlot == sourceProgramInfo.InheritSlot);
                if (factoryProgramParameterScope == null)
                {
                    throw new InvalidOperationException(
                        "There is no Program assigned to slot=" + sourceProgramInfo.InheritSlot);
                }

                gotLookupValue = factoryProgramParameterScope.TryGetValue(key, out lookupValue);
            }

            // Reached when neither scope holds the key, or when the own scope lacks it and no
            // inherit slot was given.
            if (!gotLookupValue)
            {
                throw new ArgumentOutOfRangeException(nameof(key), "Could not find " + key);
            }

            return lookupValue;
        }

        public bool HasInputSource(ProgramSlotInfo sourceProgramInfo)
        {
            // No ProdRegs slot means no program scope is needed, so the input counts as available.
            if (sourceProgramInfo.ProdRegsProgramSlot == null)
            {
                return true;
            }

            var existingFactoryProgramScope = this.programScopes.Any(scope =>
                                                                         {
                                                                             return scope.ProgramSlot
                                                                                    == sourceProgramInfo
                                                                                        .ProdRegsProgramSlot;
                                                                         });
            if (!existingFactoryProgramScope)
            {
                return false;
            }

            // The own slot and, when set, the inherit slot must both have scopes, which mirrors
            // the lookups in SelectProgramParameter.
            if (sourceProgramInfo.InheritSlot == null)
            {
                return true;
            }

            var existingFactoryProgramScopeInheritSlot = this.programScopes.Any(scope =>
                                                                                    {
                                                                                        return scope.ProgramSlot
                                                                                               == sourceProgramInfo
                                                                                                   .InheritSlot;
                                                                                    });
            return existingFactoryProgramScopeInheritSlot;
        }

        public string[] GetProgramSlots()
        {
            return this.programScopes.Select(programScope => programScope.ProgramSlot).ToArray();
        }

        public string GetProgramTemplate(string programSlot)
        {
            ArgumentNullException.ThrowIfNull(programSlot, nameof(programSlot));

            // SingleOrDefault throws InvalidOperationException when two scopes share the slot,
            // whereas SelectProgramParameter takes the first match.
            var factoryProgramParameterScope =
                this.programScopes.SingleOrDefault(scope => scope.ProgramSlot == programSlot);
            if (factoryProgramParameterScope == null)
            {
                throw new ArgumentException("There is no ProdRegs Program assigned to Slot " + programSlot);
            }

            return factoryProgramParameterScope.ProgramTemplate;
        }
    }
}
