/*
 * Keeps workflows in a dictionary keyed by name; GetWorkflow returns null for unknown names.
 */
namespace Syrora.MpHal.MetaxRuntimeModel.Uda
{
    using System.Collections.Generic;
    using System.Linq;

    public class UdaWorkflowCollection : IUdaWorkflowCollection
    {
        private readonly IDictionary<string, IUdaWorkflow> executorCollection;

        public UdaWorkflowCollection()
        {
            this.executorCollection = new Dictionary<string, IUdaWorkflow>();
        }

        public UdaWorkflowCollection(IEnumerable<IUdaWorkflowBase> workflows)
        {
            // Duplicate names make ToDictionary throw; entries not implementing IUdaWorkflow are
            // stored as null.
            this.executorCollection = workflows.ToDictionary(r => r.Name, r => r as IUdaWorkflow);
        }

        public IUdaWorkflow GetWorkflow(string name)
        {
            return this.executorCollection.TryGetValue(name, out var workflow) ? workflow : null;
        }
    }
}
