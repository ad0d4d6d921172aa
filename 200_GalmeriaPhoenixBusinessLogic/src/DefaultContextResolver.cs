using System;

namespace Galmeria.Phoenix.BusinessLogic
{
    /// <summary>
    /// This resolver can be used default string arguments like RSID as the context
    /// </summary>
    public class DefaultContextResolver : IQueueContextResolver
    {
        /// <summary>
        /// Zero-based index of the argument whose string value becomes the context.
        /// </summary>
        private readonly int position;
        private readonly string postfix;

        public DefaultContextResolver() : this("")
        {
        }


        public DefaultContextResolver(string postfix) : this(0, postfix)
        {
        }

        public DefaultContextResolver(int position) : this(position, "")
        {
        }

        public DefaultContextResolver(int position, string postfix)
        {
            // A negative index could never match an argument, so it is rejected when the resolver
            // is built.
            if (position < 0)
            {
                throw new ArgumentException($"{position} is not a valid index.", nameof(position));
            }

            this.position = position;
            this.postfix = postfix;
        }

        /// <summary>
        ///     Resolve the context identifier from the provided arguments
        /// </summary>
        /// <param name="arguments">Arguments to of the operation call to resolve the context for</param>
        /// <returns>The resolved context. This is a string that is not parsed and just used as identifier.</returns>
        public string ResolveContext(object[] arguments)
        {
            // Returns null when arguments are null, too short, or the chosen argument is not a
            // string; callers must handle a null context.
            if (arguments?.Length > this.position && arguments[this.position] is string c)
            {
                // Example: argument "abc" with postfix "-x" gives "abc-x".
                return c + this.postfix;
            }

            return null;
        }
    }
}
