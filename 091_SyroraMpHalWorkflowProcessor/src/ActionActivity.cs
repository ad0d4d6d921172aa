/*
 * Carries a named action's input values as a serializable name-to-object map. The known types let
 * the data contract serializer accept int, double and string arrays, including jagged ones, as
 * values.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Syrora.MpHal.WorkflowProcessor
{
    [DataContract]
    [KnownType(typeof(int[]))]
    [KnownType(typeof(int[][]))]
    [KnownType(typeof(double[]))]
    [KnownType(typeof(double[][]))]
    [KnownType(typeof(string[]))]
    [KnownType(typeof(string[][]))]
    public class ActionActivity : Activity
    {
        [DataMember]
        public IDictionary<string, object> Input { get; private set; }

        public ActionActivity() : base()
        {
            Input = new Dictionary<string, object>();
        }
    }
}
