/*
 * Holds one value per side, Left and Right, as a serializable pair. The indexer lets callers pick
 * a side with a StrictSide value instead of branching on it themselves.
 */
using System.Diagnostics;
using System.Runtime.Serialization;
using Galmeria.Phoenix.DataDictionary;

namespace Galmeria.Phoenix
{
    [DataContract]
    [DebuggerDisplay("({Left}, {Right})")]
    public class Sideable<T>
    {
        [DataMember]
        [DataDictionary(Description = "Left side", Comment = "Left")]
        public T Left { get; set; }

        [DataMember]
        [DataDictionary(Description = "Right side", Comment = "Right")]
        public T Right { get; set; }

        /// <summary>
        /// The value of one side.
        /// </summary>
        public T this[StrictSide side]
        {
            // Only StrictSide.Left selects Left; every other value reads and writes Right.
            get => side == StrictSide.Left ? Left : Right;
            set
            {
                if (side == StrictSide.Left)
                {
                    Left = value;
                }
                else
                {
                    Right = value;
                }
            }
        }
    }
}
