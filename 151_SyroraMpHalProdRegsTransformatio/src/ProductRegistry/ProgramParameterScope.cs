/*
 * Wraps an existing parameter scope and tags it with a program slot and template. Every lookup is
 * passed unchanged to the inner scope, so values are neither filtered nor keyed by program. The
 * slot and template are only carried along and exposed as properties.
 */
using Syrora.MpHal.ProdRegsTransformationEngine.Definition;
using Syrora.MpHal.ProdRegsTransformationEngine.ProductRegistry.ValueContainer;
using System;
using System.Collections.Generic;

namespace Syrora.MpHal.ProdRegsTransformationEngine.ProductRegistry
{
    internal class ProgramParameterScope : IProgramParameterScope
    {
        private readonly string programSlot;
        private readonly string programTemplate;
        private readonly IParameterScope innerScope;

        /// <summary>
        /// Initializes a new instance of the <see cref="ProgramParameterScope"></see> class.
        /// </summary>
        /// <param name="programSlot">The program's slot</param>
        /// <param name="programTemplate">The program's template</param>
        /// <param name="innerScope">The underlying parameter scope</param>
        internal ProgramParameterScope(string programSlot, string programTemplate, IParameterScope innerScope)
        {
            // Slot and template must be non-null and not whitespace-only, reported as
            // ArgumentException rather than ArgumentNullException, and the inner scope must not be
            // null, so later calls can delegate without further checks.
            if (string.IsNullOrWhiteSpace(programSlot))
            {
                throw new ArgumentException($"{nameof(programSlot)} cannot be Null or WhiteSpace");
            }

            if (string.IsNullOrWhiteSpace(programTemplate))
            {
                throw new ArgumentException($"{nameof(programTemplate)} cannot be Null or WhiteSpace");
            }

            ArgumentNullException.ThrowIfNull(innerScope, nameof(innerScope));

            this.programSlot = programSlot;
            this.programTemplate = programTemplate;
            this.innerScope = innerScope;
        }

        /// <inheritdoc />
        public T GetValue<T>(ParameterKey key)
        {
            // Delegates directly, so whatever the inner scope does for a missing key or a wrong
            // type happens here too.
            return innerScope.GetValue<T>(key);
        }

        /// <inheritdoc />
        public object GetValue(ParameterKey key)
        {
            return innerScope.GetValue(key);
        }

        /// <inheritdoc />
        public bool TryGetValue<T>(ParameterKey key, out T value)
        {
            return innerScope.TryGetValue<T>(key, out value);
        }

        /// <inheritdoc />
        public bool TryGetValue(ParameterKey key, out object value)
        {
            return innerScope.TryGetValue(key, out value);
        }

        /// <inheritdoc />
        public IEnumerable<ParameterKey> GetAllKeys()
        {
            // Returns the inner scope's keys as they are; nothing here limits them to this
            // program.
            return innerScope.GetAllKeys();
        }

        /// <inheritdoc />
        public string ProgramSlot => this.programSlot;

        /// <inheritdoc />
        public string ProgramTemplate => this.programTemplate;
    }
}
