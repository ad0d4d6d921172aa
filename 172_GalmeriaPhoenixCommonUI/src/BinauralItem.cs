using System.Diagnostics.CodeAnalysis;
using Galmeria.Phoenix.Application.ApplicationCore;

namespace Galmeria.Phoenix.CommonUI
{
    /// <summary>
    /// The class <see cref="BinauralItem{T}"/> is an <see cref="ObservableSideable{T}"/> used to represent an item with a left and a right side.
    /// </summary>
    /// <typeparam name="T">The element type of the binaural item.</typeparam>
    [SuppressMessage("Maintainability", "CA1515: Consider making public types internal", Justification = "This is the patterns used accross Phoenix")]
    public class BinauralItem<T> : ObservableSideable<T>
    {
        /// <summary>
        /// Gets or sets the identification for this <see cref="BinauralItem{T}"/>.
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// Gets or sets the synchronize value of the binaural item.
        /// </summary>
        public T Synchronize
        {
            // Only the backing-store properties go through SetBackingValue; Id and AdditionalInfo
            // are plain auto-properties and bypass it.
            get { return GetBackingValue<T>(); }
            set { SetBackingValue(value); }
        }

        /// <summary>
        /// Gets or sets the header of the left side of the binaural item.
        /// </summary>
        [LanguageChangeAware]
        public virtual string LeftHeader
        {
            // Virtual, so a subclass can supply the header another way; an override that skips the
            // backing store also skips SetBackingValue.
            get { return GetBackingValue<string>(); }
            set { SetBackingValue(value); }
        }

        /// <summary>
        /// Gets or sets the header of the right side of the binaural item.
        /// </summary>
        [LanguageChangeAware]
        public virtual string RightHeader
        {
            // Mirrors LeftHeader; keep both sides stored the same way so a two-sided view treats
            // them alike.
            get { return GetBackingValue<string>(); }
            set { SetBackingValue(value); }
        }

        /// <summary>
        /// Gets or sets the graphic key of the left side of the binaural item.
        /// </summary>
        /// <seealso cref="GraphicCache"/>
        [SuppressMessage(
            "StyleCop.CSharp.MaintainabilityRules",
            "SA1600:ElementsMustBeDocumented",
            Justification = "This is to be described later")]
        public string LeftGraphicKey
        {
            // The key is stored as given and is not checked here; mapping it to an actual graphic
            // is left to GraphicCache.
            get { return GetBackingValue<string>(); }
            set { SetBackingValue(value); }
        }

        /// <summary>
        /// Gets or sets the graphic key of the right side of the binaural item.
        /// </summary>
        /// <seealso cref="GraphicCache"/>
        [SuppressMessage(
            "StyleCop.CSharp.MaintainabilityRules",
            "SA1600:ElementsMustBeDocumented",
            Justification = "This is to be described later")]
        public string RightGraphicKey
        {
            // Stored independently of LeftGraphicKey, so either side may be null while the other
            // is set.
            get { return GetBackingValue<string>(); }
            set { SetBackingValue(value); }
        }

        /// <summary>
        /// Gets or sets the additional information for this <see cref="BinauralItem{T}" />
        /// </summary>
        /// <value>The additional information.</value>
        public ObservableSideable<IUIDataItem> AdditionalInfo { get; set; } = new ObservableSideable<IUIDataItem>();
    }
}
