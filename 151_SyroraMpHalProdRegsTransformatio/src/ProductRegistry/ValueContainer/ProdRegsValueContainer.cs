/*
 * Holds one general parameter scope and any number of program scopes keyed by ProgramKey. Callers
 * only ever receive these scopes as read-only wrappers made by the injected
 * IParameterScopeFactory.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Syrora.MpHal.ProdRegsTransformationEngine.ProductRegistry.ValueContainer
{
    internal class ProdRegsValueContainer : IProdRegsValueContainer, IValueLookup
    {
        private readonly IParameterScopeFactory parameterScopeFactory;
        private IEditableParameterScope? generalScope;
        private readonly Dictionary<ProgramKey, IEditableParameterScope> programScopes = [];

        internal ProdRegsValueContainer(IParameterScopeFactory parameterScopeFactory)
        {
            ArgumentNullException.ThrowIfNull(parameterScopeFactory);

            this.parameterScopeFactory = parameterScopeFactory;
        }

        /// <summary>
        /// Throws until AddGeneralScope has run. Each call builds a new read-only wrapper around
        /// the same editable scope.
        /// </summary>
        public IParameterScope GetGeneralScope()
        {
            if (generalScope == null)
            {
                throw new InvalidOperationException("The general scope is not initialized.");
            }

            return parameterScopeFactory.CreateReadonlyScope(generalScope);
        }

        /// <summary>
        /// The result is lazy: wrappers are made only while it is enumerated, in the dictionary's
        /// enumeration order, and each enumeration makes new ones.
        /// </summary>
        public IEnumerable<IProgramParameterScope> GetProgramScopes()
        {
            return programScopes.Select(s => parameterScopeFactory.CreateReadonlyScope(s.Key, s.Value));
        }

        public void AddGeneralScope(IEditableParameterScope scope)
        {
            if (generalScope != null)
            {
                throw new InvalidOperationException("The general scope is already initialized.");
            }

            generalScope = scope;
        }

        public void AddProgramScope(ProgramKey programKey, IEditableParameterScope scope)
        {
            // Uniqueness is decided by ProgramSlot alone. A second key with the same slot but a
            // different template is therefore rejected here, before Dictionary.Add ever sees it.
            if (programScopes.Keys.Any(k => k.ProgramSlot == programKey.ProgramSlot))
            {
                throw new ArgumentException("A key with same ProgramSlot exists.", nameof(programKey));
            }

            programScopes.Add(programKey, scope);
        }
    }
}
