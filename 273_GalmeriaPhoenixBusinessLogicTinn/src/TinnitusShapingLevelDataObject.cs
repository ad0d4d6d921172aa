/*
 * Holds tinnitus shaping levels keyed by string as a data-contract object that can be stored in
 * session data. KnownType lets the serializer handle the double arrays held in the dictionary.
 * Copy returns a new object with a new dictionary, with each array passed through Copy.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Runtime.Serialization;

using JetBrains.Annotations;

namespace Galmeria.Phoenix.BusinessLogic.TinnitusEngine
{
    [DataContract]
    [SessionDataContract]
    [KnownType(typeof(double[]))]
    internal class TinnitusShapingLevelDataObject : IGenericDataObject
    {
        #region Values

        [DataMember]
        public Dictionary<string, double[]> ShapingLevel { get; set; }

        #endregion

        #region Methods

        /// <inheritdoc />
        public IGenericDataObject Copy()
        {
            var copy = new TinnitusShapingLevelDataObject();

            // ReSharper disable once JoinNullCheckWithUsage
            if (ShapingLevel != null)
            {
                // A new dictionary keeps key changes on the copy from reaching the original. A
                // null ShapingLevel stays null in the copy.
                var levels = new Dictionary<string, double[]>(ShapingLevel.Count);
                foreach (var pair in ShapingLevel)
                {
                    levels.Add(pair.Key, pair.Value.Copy());
                }

                copy.ShapingLevel = levels;
            }

            return copy;
        }
        #endregion

    }
}
