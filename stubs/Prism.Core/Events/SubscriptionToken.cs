// Stand-in for Prism.Core (Prism.Events): only the members the project calls.
namespace Prism.Events
{
    /// <summary>Identifies one subscription; disposing it unsubscribes.</summary>
    public class SubscriptionToken : IEquatable<SubscriptionToken>, IDisposable
    {
        private readonly Guid token = Guid.NewGuid();
        private Action<SubscriptionToken> unsubscribeAction;

        public SubscriptionToken(Action<SubscriptionToken> unsubscribeAction)
        {
            this.unsubscribeAction = unsubscribeAction;
        }

        public bool Equals(SubscriptionToken other) => other != null && token.Equals(other.token);

        public override bool Equals(object obj) => ReferenceEquals(this, obj) || Equals(obj as SubscriptionToken);

        public override int GetHashCode() => token.GetHashCode();

        public virtual void Dispose()
        {
            if (unsubscribeAction != null)
            {
                unsubscribeAction(this);
                unsubscribeAction = null;
            }

            GC.SuppressFinalize(this);
        }
    }
}
