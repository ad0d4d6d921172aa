/*
 * Base result type whose name is set once at construction and serialized with the result.
 */
using System.Runtime.Serialization;

namespace Syrora.MpHal.WorkflowProcessor
{
    [DataContract]
    public class ActivityResult
    {
        [DataMember]
        public string Name { get; private set; }

        public ActivityResult(string name)
        {
            Name = name;
        }
    }
}
