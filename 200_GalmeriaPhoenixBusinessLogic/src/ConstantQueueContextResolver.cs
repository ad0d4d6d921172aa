using System;

namespace Galmeria.Phoenix.BusinessLogic
{
    /// <summary>
    /// This queue context resolver always returns the same context
    /// </summary>
    public class ConstantQueueContextResolver : IQueueContextResolver
    {
        /// <summary>
        /// One GUID is made per process, so every instance built with the parameterless constructor
        /// shares one context and queues into one group.
        /// </summary>
        private static readonly string Context = Guid.NewGuid().ToString();
        private readonly string        context;

        public ConstantQueueContextResolver() : this(ConstantQueueContextResolver.Context)
        {
        }

        /// <summary>
        /// The given string is returned for every call, whatever the arguments are.
        /// </summary>
        public ConstantQueueContextResolver(string context)
        {
            this.context = context;
        }

        /// <summary>
        ///     Resolve the context identifier from the provided arguments
        /// </summary>
        /// <param name="arguments">Arguments to of the operation call to resolve the context for</param>
        /// <returns>The resolved context. This is a string that is not parsed and just used as identifier.</returns>
        public string ResolveContext(object[] arguments)
        {
            return this.context;
        }
    }
}
