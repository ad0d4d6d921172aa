using System;

using Prism.Events;

namespace Galmeria.Phoenix.CommonUI
{
    /// <summary>
    /// View model for describing a header element of a application
    /// </summary>
    public class HeaderViewModel : PhoenixLanguageAwareBase, IExpandable
    {
        /// <summary>
        /// Gets or sets a value indicating whether the contents of this <see cref="HeaderViewModel"/> can be expanded.
        /// </summary>
        /// <value><c>true</c> if this instance is expandable; otherwise, <c>false</c>.</value>
        public bool IsExpandable
        {
            get { return GetBackingValue<bool>(); }
            set { SetBackingValue(value); }
        }

        /// <summary>
        /// Occurs when the <see cref="IsHidden"/> property is changed.
        /// </summary>
        public event EventHandler IsHiddenStateChanged = delegate
        {
        };

        /// <summary>
        /// Occurs when the <see cref="IsExpanded"/> property is changed.
        /// </summary>
        public event EventHandler IsExpandedStateChanged = delegate
        {
        };

        /// <summary>
        /// Initializes a new instance of the <see cref="HeaderViewModel"/> class.
        /// </summary>
        public HeaderViewModel()
        {
            // A new header starts enabled and editable, with an empty, non-null sub-header
            // collection.
            SubHeaders = new UICollection<HeaderViewModel>();
            IsEnabled = true;
            IsReadOnly = false;
        }

        /// <summary>
        /// Gets or sets the value of the widget the header relates to.
        /// </summary>
        /// <value>The value.</value>
        [LanguageChangeAware]
        public object Value
        {
            get
            {
                // A delegate set through SetValueDelegate takes precedence and is invoked on every
                // read, and its result is never cached. The explicit value is returned only while
                // no delegate is set.
                return getValue == null ? this.explicitValue : getValue();
            }
            set
            {
                // Object == compares references, so an equal value held in a different instance or
                // box still counts as a change and raises a notification.
                if (this.explicitValue == value)
                {
                    return;
                }

                this.explicitValue = value;

                // Assigning null keeps any active delegate, so the getter goes on returning the
                // computed value. Only a non-null value switches the header back to a fixed value.
                if (value != null)
                {
                    getValue = null;
                }

                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is expanded.
        /// </summary>
        /// <value><c>true</c> if this instance is expanded; otherwise, <c>false</c>.</value>
        public bool IsExpanded
        {
            get { return GetBackingValue<bool>(); }
            set
            {
                // Skipping unchanged values keeps IsExpandedStateChanged from firing on redundant
                // sets. The event starts with an empty handler, so invoking it never needs a null
                // check.
                if (IsExpanded == value)
                {
                    return;
                }

                SetBackingValue(value);
                IsExpandedStateChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance can be hidden.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance can be hidden; otherwise, <c>false</c>.
        /// </value>
        public bool CanBeHidden
        {
            get { return GetBackingValue<bool>(); }
            set { SetBackingValue(value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is hidden.
        /// </summary>
        /// <value><c>true</c> if this instance is hidden; otherwise, <c>false</c>.</value>
        public bool IsHidden
        {
            get { return GetBackingValue<bool>(); }
            set
            {
                // This is the same guard as in IsExpanded, so IsHiddenStateChanged fires only on a
                // real change.
                if (IsHidden == value)
                {
                    return;
                }

                SetBackingValue(value);
                IsHiddenStateChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Gets or sets whether the <see cref="HeaderViewModel"/> is enabled
        /// </summary>
        /// <value><c>true</c> if this instance is enabled; otherwise, <c>false</c>.</value>
        public bool IsEnabled
        {
            get { return GetBackingValue<bool>(); }
            set
            {
                SetBackingValue(value);                
            }
        }

        /// <summary>
        /// Gets or sets whether the <see cref="HeaderViewModel"/> is Read-Only value
        /// </summary>
        /// <value><c>true</c> if this instance is read-only; otherwise, <c>false</c>.</value>
        public bool IsReadOnly
        {
            get { return GetBackingValue<bool>(); }
            set
            {
                SetBackingValue(value);
            }
        }

        /// <summary>
        /// Gets or sets the sub headers.
        /// </summary>
        /// <value>The sub headers.</value>
        public UICollection<HeaderViewModel> SubHeaders
        {
            get { return GetBackingValue<UICollection<HeaderViewModel>>(); }
            set { SetBackingValue(value); }
        }

        /// <summary>
        /// This property is used to control grouping in Array or Config viewers based on the groups they are added to
        /// If the GroupId is the same, then the Headers can be grouped together
        /// </summary>
        /// <value>The GroupId.</value>
        public int GroupId
        {
            get { return GetBackingValue<int>(); }
            set { SetBackingValue(value); }
        }

        /// <summary>
        /// This property is used to control row ids for Array, Config, Grid viewers
        /// For Array and Config Headers the RowId specifies the index of ItemCollection for different Sections
        /// For Grid Viewer, this specifies the index of Grid children
        /// If the RowId is the same as others Headers, Array and Config viewers will group the Headers in the same column
        /// </summary>
        /// <value>The RowId.</value>
        public int RowId
        {
            get { return GetBackingValue<int>(); }
            set { SetBackingValue(value); }
        }

        /// <summary>
        /// This property is used to control column ids for Array, Config, Grid viewers
        /// For Array and Config Headers the ColumnId specifies the index of ItemCollection for different Sections
        /// For Grid Viewer, this specifies the index of Grid children
        /// If <see cref="RowId"/> is the same as others Headers, Array and Config viewers will group the Headers in the same column
        /// </summary>
        /// <value>The ColumnId.</value>
        public int ColumnId
        {
            get { return GetBackingValue<int>(); }
            set { SetBackingValue(value); }
        }

        private object explicitValue;

        private Func<object> getValue;

        /// <summary>
        /// Sets the header value getter delegate.
        /// </summary>
        /// <param name="valueResolver">Value resolver.</param>
        public void SetValueDelegate(Func<object> valueResolver)
        {
            // Clearing the fixed value stops the equality check in the Value setter from
            // swallowing a later assignment of the previous object. Passing null here makes Value
            // read as null.
            this.explicitValue = null;
            this.getValue = valueResolver;
            // This notifies under the Value name so bindings re-read through the new delegate.
            RaisePropertyChanged(nameof(Value));
        }
    }
}
