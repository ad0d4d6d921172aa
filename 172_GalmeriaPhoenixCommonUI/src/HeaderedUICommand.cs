using System;
using Galmeria.Phoenix.Application.ApplicationCore;

namespace Galmeria.Phoenix.CommonUI
{
    /// <summary>
    /// An <see cref="UICommand"/> with a header element.
    /// </summary>
    public class HeaderedUICommand : UICommand
    {
        /// <summary>
        /// When getHeader is set it wins over explicitHeader. The setters keep at most one of the
        /// two sources active.
        /// </summary>
        private Func<string> getHeader;
        private string explicitHeaderKey;
        private string explicitHeader;

        /// <inheritdoc />
        public HeaderedUICommand()
            : base()
        {
        }

        /// <inheritdoc />
        public HeaderedUICommand(System.Windows.Input.ICommand command)
            : base(command)
        {
        }

        /// <inheritdoc />
        public HeaderedUICommand(System.Windows.Input.ICommand command, Func<bool> isAvailable)
            : base(command, isAvailable)
        {
        }

        /// <inheritdoc />
        public HeaderedUICommand(Action execute, Func<bool> canExecute = null)
            : base(execute, canExecute)
        {
            //pass
        }

        /// <inheritdoc />
        public HeaderedUICommand(Action execute, Func<bool> canExecute, Func<bool> isAvailable)
            : base(execute, canExecute, isAvailable)
        {
            //pass
        }

        /// <summary>
        /// Gets or sets the StringTable key of the presented header.
        /// </summary>
        public string HeaderKey
        {
            // Returns only an explicitly assigned key; it is not derived from Header.
            get => explicitHeaderKey;
            set
            {
                if (explicitHeaderKey != value)
                {
                    explicitHeaderKey = value;
                    if (value != null)
                    {
                        // Clearing the explicit header means that setting the key back to null
                        // later leaves Header null, rather than restoring an older text.
                        explicitHeader = default;
                        // The resolver is invoked on every read of Header, not once here.
                        getHeader = value.GetStringResolver();
                    }
                    else
                    {
                        getHeader = default;
                    }

                    // Header is raised too, because the text it returns changes with the key.
                    RaisePropertyChanged(nameof(HeaderKey));
                    RaisePropertyChanged(nameof(Header));
                }
            }
        }

        /// <summary>
        /// Gets or sets the presented header.
        /// </summary>
        /// <remarks>
        /// If <see cref="HeaderKey"/> is set the header is resolved from the <see cref="PhoenixResources.ResourceManager"/>
        /// using <see cref="HeaderKey"/> as a key, otherwise it is the value <see cref="Header"/> is set to.
        /// </remarks>
        [LanguageChangeAware]
        public string Header
        {
            // With neither source set, this returns null.
            get => getHeader == null ? explicitHeader : getHeader();
            set
            {
                if (explicitHeader != value)
                {
                    explicitHeader = value;
                    // A null header does not clear the key. With HeaderKey "X" set, explicitHeader
                    // is already null, so assigning null is a no-op and Header keeps resolving
                    // from "X".
                    if (value != null)
                    {
                        // A non-null explicit header drops the key. HeaderKey is notified only if
                        // a key was actually cleared.
                        getHeader = null;
                        if (explicitHeaderKey != null)
                        {
                            explicitHeaderKey = null;
                            RaisePropertyChanged(nameof(HeaderKey));
                        }
                    }

                    RaisePropertyChanged(nameof(Header));
                }
            }
        }
    }
}
