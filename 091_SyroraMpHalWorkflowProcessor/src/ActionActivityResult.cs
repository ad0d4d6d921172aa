/*
 * Returns an action's outputs under the activity name. It uses the same array known types as the
 * input side, so result maps serialize too.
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
    public class ActionActivityResult : ActivityResult
    {
        [DataMember]
        public IDictionary<string, object> Output { get; private set; }

        public ActionActivityResult(string name, IDictionary<string, object> output)
            : base(name)
        {
            // Stores the given map as is, so a null output stays null.
            Output = output;
        }
    }
}
