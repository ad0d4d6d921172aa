using System;
using System.Windows;
using System.Windows.Threading;

namespace Galmeria.Phoenix.CommonUI
{
    /// <summary>
    /// Abstraction over a WPF window so it can be substituted.
    /// </summary>
    public interface IPhoenixWindow
    {
        /// <summary>
        /// The underlying WPF window.
        /// </summary>
        Window AsWindow { get; }

        //
        // Summary:
        //     Gets or sets a value that declares the System.Windows.Window that owns this
        //     System.Windows.Window.
        //
        // Returns:
        //     The window that owns this window. The default value is null.
        //
        // Exceptions:
        //   T:System.InvalidOperationException:
        //     A window's owner cannot be set to itself.
        //
        //   T:System.InvalidOperationException:
        //     A window cannot be set as its own owner indirectly through the window that it
        //     owns.
        //
        //   T:System.ArgumentException:
        //     The value being assigned to this property indirectly belongs to the same ownership
        //     chain.
        IPhoenixWindow Owner { get; set; }

        //
        // Summary:
        //     Gets or sets the data context of a System.Windows.Window.
        //
        // Returns:
        //     The window's data context. The default value is null.
        object DataContext { get; set; }

        /// <summary>
        /// Content of the window.
        /// </summary>
        object Content { get; set; }

        /// <summary>
        /// Sets window states like minimize, maximize, Normal.
        /// </summary>
        WindowState WindowState { get; set; }

        //
        // Summary:
        //     Gets or sets the degree of the window transparency.
        //
        // Returns:
        //     The degree of the window transparency. The default value is 1.0.
        //
        // Exceptions:
        //   T:System.ArgumentException:
        //     Opacity is assigned with value less than 0.0 or greater than 1.0.
        double Opacity { get; set; }
        //
        // Summary:
        //     Gets or sets the Y position according to window left coordinate. Returns: The initial
        //     position of a System.Windows.Window on the screen as part of the Top, Left coordinate
        //     system. The default value is System.Double.NaNalone.
        //
        // Exceptions:
        //   T:System.ArgumentException:
        //     Top is assigned Double.NegativeInfinity or Double.PositiveInfinity.
        double Top { get; set; }
        //
        // Summary:
        //     Gets or sets the X position according to window left coordinate. Returns: The initial
        //     position of a System.Windows.Window on the screen as part of the Top, Left coordinate
        //     system. The default value is System.Double.NaNalone.
        //
        // Exceptions:
        //   T:System.ArgumentException:
        //     Top is assigned Double.NegativeInfinity or Double.PositiveInfinity.
        double Left { get; set; }
        //
        // Summary:
        //     Returns the height of a System.Windows.Window as measured by Windows Presentation
        //     Foundation (WPF).
        //
        // Returns:
        //     The window height, in a measurement unit known as a device-independent unit,
        //     which is 1/96th inch.
        double ActualHeight { get; }
        //
        // Summary:
        //     Returns the width of a System.Windows.Window as measured by Windows Presentation
        //     Foundation (WPF).
        //
        // Returns:
        //     The window width, in a measurement unit known as a device-independent unit, which
        //     is 1/96th inch.
        double ActualWidth { get; }

        /// <summary>
        /// Resources of the window.
        /// </summary>
        ResourceDictionary Resources { get; set; }

        /// <summary>
        /// Dispatcher of the window's thread.
        /// </summary>
        Dispatcher Dispatcher { get; }

        /// <summary>
        /// Returns when the window closes; the result is null, true or false.
        /// </summary>
        bool? ShowDialog();
        /// <summary>
        /// Shows the window without waiting.
        /// </summary>
        void Show();
        /// <summary>
        /// Returns false when the window could not be activated.
        /// </summary>
        bool Activate();

        /// <summary>
        /// Closes the window.
        /// </summary>
        void Close();

        //
        // Summary:
        //     Occurs when a System.Windows.Window is closed.
        event EventHandler Closed;
        //
        // Summary:
        //     Occurs after a window's content has been rendered.
        event EventHandler ContentRendered;
        //
        // Summary:
        //     Occurs when the RenderSize property changes.
        event SizeChangedEventHandler SizeChanged;
        //
        // Summary:
        //     Occurs when a window's source is created or changed.
        event EventHandler SourceInitialized;
    }
}
