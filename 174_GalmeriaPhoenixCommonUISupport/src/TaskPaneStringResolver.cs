/*
 * Routes a label request to the single label resolver registered under the requested id.
 */
using Galmeria.Phoenix.Composition;
using System;
using System.Linq;

namespace Galmeria.Phoenix.CommonUI.Support
{
    [Export(typeof(ITaskPaneStringResolver), IsSingleton = true)]
    public class TaskPaneStringResolver : ITaskPaneStringResolver
    {
        private readonly ILabelResolver[] allLabelResolvers;

        [ImportingConstructor]
        public TaskPaneStringResolver(ILabelResolver[] allLabelResolvers)
        {
            this.allLabelResolvers = allLabelResolvers;
        }

        public string GetLabel(string id)
        {
            // Single throws when no resolver, or more than one, has this id.
            var resolver = this.allLabelResolvers.Single(x => x.Id == id);
            return resolver.GetLabel();
        }
    }
}
