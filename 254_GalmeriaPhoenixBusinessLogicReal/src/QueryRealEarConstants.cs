using System;
using System.Linq;
using System.Collections.Generic;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.RealEarEngine
{
    /// <summary>
    /// Access to real ear constants - MEFed
    /// </summary>
    [Export(typeof(IQueryRealEarConstants))]
    public sealed class QueryRealEarConstants : IQueryRealEarConstants
    {
        /// <summary>
        /// Constants that can be returned from
        /// </summary>
        private readonly ILookup<string, ConstantDefinition> constants;

        /// <summary>
        /// Initializes a new instance of the <see cref="QueryRealEarConstants"/> class.
        /// </summary>
        [ImportingConstructor]
        public QueryRealEarConstants(IEnumerable<ConstantDefinition> constantSets)
        {
            // A lookup rather than a dictionary, because age brackets register several definitions
            // under one name.
            this.constants = constantSets.ToLookup(constantDefinition => constantDefinition.Name, constantDefinition => constantDefinition);
        }

        /// <summary>
        /// Returns the constant that has the given name.
        /// </summary>
        public T GetConstant<T>(string name)
            where T : class
        {
            // Throws if the name is missing or registered more than once, and the cast throws if
            // the definition is not of type T.
            return Copy(((ConstantValueDefinition<T>)this.constants[name].Single()).Value.Value);
        }

        /// <summary>
        /// Returns the constant that has the given name at a certain age.
        /// </summary>
        public T GetConstant<T>(string name, int ageInMonths)
            where T : class
        {
            // Every definition under the name must be an age definition of T, or the cast throws;
            // overlapping brackets make SingleOrDefault throw.
            AgeConstantDefinition<T> ageConstant = (from AgeConstantDefinition<T> constant in this.constants[name] where constant.InRange(ageInMonths) select constant).SingleOrDefault();
            if (ageConstant == null)
            {
                throw new ArgumentException($"Constant not found {name} at age {ageInMonths} months");
            }
            else
            {
                // A missing lazy or lazy yielding null returns null instead of a copy.
                T value = ageConstant.Value?.Value ?? default(T);
                return value == null
                    ? null
                    : Copy(value);
            }
        }

        /// <summary>
        /// Return a copy of the parameter
        /// </summary>
        private static T Copy<T>(T value)
        where T : class
        {
            // Only double[][] can be copied; any other T throws, so callers never share the cached
            // matrix.
            switch (value)
            {
                case double[][] matrix:
                    return matrix.Copy() as T;
                default:
                    throw new ArgumentException($"Not valid type: {typeof(T)}");
            }
        }
    }
}
