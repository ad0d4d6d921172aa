namespace Galmeria.Phoenix.CommonUI
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;

    using Microsoft.Xaml.Behaviors;

    /// <summary>
    /// A Behavior class to aid the declaration of arbitrary Visual objects to an enclosing object's
    /// Template and registering the additional automation content.
    /// </summary>
    public class PlaceableContentRegisterBehavior : Behavior<FrameworkElement>, IAdditionalAutomationContentItemsProvider
    {
        /// <summary>
        /// The IAdditionalAutomationContentAware interface to the parent context.
        /// </summary>
        private IAdditionalAutomationContentAware attachedToParent;

        /// <summary>
        /// Gets additional UI Automation content.
        /// </summary>
        /// <returns>
        /// The list of extra UI Automatable elements to be exposed.
        /// </returns>
        public IReadOnlyList<object> GetAdditionalContent()
        {
            // Reads the attached Items again on each call, so the result follows whatever
            // collection is currently set on AssociatedObject.
            var items = PlaceableContent.GetItems(this.AssociatedObject);
            if (items == null)
            {
                return System.Array.Empty<object>();
            }

            // Returns a new list each time, so callers get a snapshot. Entries are not filtered,
            // so a null Content is passed through as a null element.
            return new List<object>(items.Select(i => i.Content));
        }

        /// <summary>
        /// Called when the object is attached to the Visual Tree.
        /// </summary>
        protected override void OnAttached()
        {
            base.OnAttached();

            // Registration happens only when a PhoenixViewBase is found. Without one,
            // attachedToParent stays null and OnDetaching skips unregistering.
            var parent = this.AssociatedObject.FindLogicalParent<PhoenixViewBase>();
            if (parent == null)
            {
                return;
            }

            this.attachedToParent = parent;
            this.attachedToParent.RegisterPlaceableContentItemsProvider(this);
        }

        /// <summary>
        /// Called when the object is removed from the Visual Tree.
        /// </summary>
        protected override void OnDetaching()
        {
            // Unregisters before base.OnDetaching. Clearing the field keeps a repeated detach from
            // unregistering twice.
            if (this.attachedToParent != null)
            {
                this.attachedToParent.UnregisterPlaceableContentItemsProvider(this);
                this.attachedToParent = null;
            }

            base.OnDetaching();
        }
    }
}
