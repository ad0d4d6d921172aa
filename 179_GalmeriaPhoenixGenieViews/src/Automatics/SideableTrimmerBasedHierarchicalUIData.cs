/*
 * Pairs a left and a right TrimmerBasedHierarchicalUIData and forwards lifecycle calls to both.
 * The constructor stores the pair in the base Left and Right properties and also in a private
 * Sideable copy. Initialize, SubscribeToEvents, Reinitialize and UnsubscribeFromEvents each call
 * the same method on the left side first, then on the right.
 */
namespace Galmeria.Phoenix.GenieViews.Automatics
{
    using Galmeria.Phoenix.CommonUI;
    using Galmeria.Phoenix.CommonUI.Support;

    public abstract class SideableTrimmerBasedHierarchicalUIData : SideableHierarchicalUIData, IInitializing
    {
        /// <summary>
        /// The forwarding methods read this field rather than the base Left and Right, so they act
        /// on the instances passed to the constructor even if those properties are later
        /// reassigned.
        /// </summary>
        private Sideable<TrimmerBasedHierarchicalUIData> trimmerBasedHierarchicalUIDatas;

        /// <summary>
        /// Initializes a new instance of the <see cref="SideableTrimmerBasedHierarchicalUIData"/> class.
        /// </summary>
        public SideableTrimmerBasedHierarchicalUIData(TrimmerBasedHierarchicalUIData left, TrimmerBasedHierarchicalUIData right)
        {
            Left = left;
            Right = right;
            this.trimmerBasedHierarchicalUIDatas = new Sideable<TrimmerBasedHierarchicalUIData> { Left = left, Right = right };
        }

        /// <summary>
        /// The initialize.
        /// </summary>
        public virtual void Initialize()
        {
            // Either side may be null; a null side is skipped instead of throwing, and the other
            // side is still processed.
            this.trimmerBasedHierarchicalUIDatas.Left?.Initialize();
            this.trimmerBasedHierarchicalUIDatas.Right?.Initialize();
        }

        /// <summary>
        /// The subscribe to events.
        /// </summary>
        public void SubscribeToEvents()
        {
            this.trimmerBasedHierarchicalUIDatas.Left?.SubscribeToEvents();
            this.trimmerBasedHierarchicalUIDatas.Right?.SubscribeToEvents();
        }

        /// <summary>
        /// The reinitialize.
        /// </summary>
        public void Reinitialize()
        {
            this.trimmerBasedHierarchicalUIDatas.Left?.Reinitialize();
            this.trimmerBasedHierarchicalUIDatas.Right?.Reinitialize();
        }

        /// <summary>
        /// The unsubscribe from events.
        /// </summary>
        public void UnsubscribeFromEvents()
        {
            this.trimmerBasedHierarchicalUIDatas.Left?.UnsubscribeFromEvents();
            this.trimmerBasedHierarchicalUIDatas.Right?.UnsubscribeFromEvents();
        }
    }
}
