// Stand-in for Prism.Core (Prism.Events): only the members the project calls.
using System.Reflection;

namespace Prism.Events
{
    /// <summary>Holds a delegate strongly, or only weakly so the subscriber can be collected.</summary>
    public interface IDelegateReference
    {
        Delegate Target { get; }
    }

    public class DelegateReference : IDelegateReference
    {
        private readonly Delegate @delegate;
        private readonly WeakReference weakReference;
        private readonly MethodInfo method;
        private readonly Type delegateType;

        public DelegateReference(Delegate @delegate, bool keepReferenceAlive)
        {
            if (@delegate == null)
            {
                throw new ArgumentNullException(nameof(@delegate));
            }

            if (keepReferenceAlive || @delegate.Target == null)
            {
                this.@delegate = @delegate;
            }
            else
            {
                weakReference = new WeakReference(@delegate.Target);
                method = @delegate.GetMethodInfo();
                delegateType = @delegate.GetType();
            }
        }

        public Delegate Target
        {
            get
            {
                if (@delegate != null)
                {
                    return @delegate;
                }

                var target = weakReference.Target;
                return target == null ? null : method.CreateDelegate(delegateType, target);
            }
        }
    }
}
