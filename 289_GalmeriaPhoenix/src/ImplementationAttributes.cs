using System;

namespace Galmeria.Phoenix
{
    /// <summary>
    /// Use this attribute to annotate BT services interface method which will be used as a backend in order
    /// to find correct IBtConnection object based on Mirage session Guid found in OperationRequest object sent as a method input
    /// </summary>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Interface)]
    public class ContextResolverAttribute : Attribute
    {
        /// <summary>
        /// The type named on the attribute that resolves the context for the annotated method or
        /// interface.
        /// </summary>
        public Type ResolverType { get; }
        public object[] ConstructorParameters { get; }

        /// <summary>
        /// The parameters are kept as given, to be passed to the resolver's constructor; an empty
        /// params list gives an empty array.
        /// </summary>
        public ContextResolverAttribute(Type resolverType, params object[] constructorParameters)
        {
            ResolverType = resolverType;
            ConstructorParameters = constructorParameters;
        }
    }

    /// <summary>
    /// Use this attribute to annotate BT services interface method to specify that queued processing should be skipped within method body
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class SkipQueueAttribute : Attribute {}

    /// <summary>
    /// Use this attribute to annotate BT services interface method in order to specify that it should use queueing in order to synchronize requests "one at a time" per session id
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class SynchroniseQueueAttribute : Attribute {}
}
