/*
 * Base activity type carrying a serializable name that subclasses share.
 */
using System.Runtime.Serialization;

namespace Syrora.MpHal.WorkflowProcessor
{
    [DataContract]
    public class Activity
    {
        [DataMember]
        public string Name { get; set; }
    }
}
