namespace Galmeria.Phoenix.CommonUI
{
    using System.Windows;
    using System.Windows.Markup;

    using Galmeria.Phoenix.CommonUI.Core;

    /// <summary>
    /// A class to aid the placement of objects within a Visual Tree.
    /// </summary>
    [ContentProperty("Content")]
    public class PlaceableContent : NotifyPropertyChanged
    {
        /// <summary>
        /// The ItemsProperty dependency property.
        /// </summary>
        public static readonly DependencyProperty ItemsProperty =
            DependencyProperty.RegisterAttached("Items", typeof(PlaceableContentCollection), typeof(PlaceableContent), new PropertyMetadata(default(PlaceableContentCollection)));

        /// <summary>
        /// Gets the items from the dependency property.
        /// </summary>
        /// <param name="obj">The dependency object.</param>
        /// <returns>An items collection. May return <c>Null</c>.</returns>
        [System.ComponentModel.Bindable(true)]
        [System.ComponentModel.Category("Common")]
        [System.ComponentModel.Description("The collection of PlaceableContent items to be passed to a control's Template.")]
        [System.ComponentModel.DefaultValue(null)]
        public static PlaceableContentCollection GetItems(DependencyObject obj)
        {
            // The registered default is null and nothing creates a collection on demand, so this
            // returns null until SetItems is called. A null obj throws here.
            return (PlaceableContentCollection)obj.GetValue(ItemsProperty);
        }

        /// <summary>
        /// Sets the items in the dependency property.
        /// </summary>
        /// <param name="obj">The dependency object.</param>
        /// <param name="value">The items collection.</param>
        public static void SetItems(DependencyObject obj, PlaceableContentCollection value)
        {
            // Replaces the whole collection. Readers such as PlaceableContentRegisterBehavior
            // fetch it again on every call, so they see the new collection without re-registering.
            obj.SetValue(ItemsProperty, value);
        }

        /// <summary>
        /// Gets or sets the object (typically a control) to be placed.
        /// </summary>
        [System.ComponentModel.Bindable(true)]
        [System.ComponentModel.Category("Common")]
        [System.ComponentModel.Description("The object to be placed.")]
        [System.ComponentModel.DefaultValue(null)]
        public object Content
        {
            // Values live in the NotifyPropertyChanged backing store keyed by property name.
            // nameof keeps the getter and setter on the same key when the property is renamed.
            get { return this.GetBackingValue<object>(nameof(this.Content)); }
            set { this.SetBackingValue(value, nameof(this.Content)); }
        }

        /// <summary>
        /// Gets or sets the hint where to place the content object.
        /// </summary>
        [System.ComponentModel.Bindable(false)]
        [System.ComponentModel.Category("Common")]
        [System.ComponentModel.Description("Indicates where in the Template the object should be placed.")]
        [System.ComponentModel.DefaultValue(PlaceableContentLocation.Unknown)]
        public PlaceableContentLocation Place
        {
            // The DefaultValue attribute above only informs designers and serializers. It does not
            // set the starting value, which comes from the backing store.
            get { return this.GetBackingValue<PlaceableContentLocation>(nameof(this.Place)); }
            set { this.SetBackingValue(value, nameof(this.Place)); }
        }

        /// <summary>
        /// Gets or sets whether the content object should clip the content it is overlaying.
        /// </summary>
        [System.ComponentModel.Bindable(true)]
        [System.ComponentModel.Category("Common")]
        [System.ComponentModel.Description("Indicates whether the object should clip the content that it is overlaying.")]
        [System.ComponentModel.DefaultValue(false)]
        public bool Clip
        {
            get { return this.GetBackingValue<bool>(nameof(this.Clip)); }
            set { this.SetBackingValue(value, nameof(this.Clip)); }
        }
    }

    /// <summary>
    /// A collection of Placeable Content items.
    /// </summary>
    public class PlaceableContentCollection : System.Collections.ObjectModel.Collection<PlaceableContent>
    {
    }
}
