using System.Windows;

namespace Galmeria.Phoenix.CommonUI
{
    /// <summary>
    /// Size, commands and banners of a dialog; raises property change notifications.
    /// </summary>
    public interface IDialogView : System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// Gets a value indicating whether the dialog can be resized or not.
        /// </summary>
        bool CanResize { get; }

        /// <summary>
        /// Gets a value indicating whether the dialog can cancel.
        /// </summary>
        bool CanCancel { get; }

        /// <summary>
        /// Gets the cancel <see cref="IUICommand"/>.
        /// </summary>
        IUICommand CancelCommand { get; }

        /// <summary>
        /// Gets the help <see cref="IUICommand"/>.
        /// </summary>
        IUICommand HelpCommand { get; }

        /// <summary>
        /// Gets the dialog SizeToContent.
        /// </summary>
        SizeToContent DialogSizeToContent { get; }

        /// <summary>
        /// Gets the dialog minimum dimensions.
        /// </summary>
        Size DialogMinimumDimensions { get; }

        /// <summary>
        /// Gets the dialog maximum input dimensions.
        /// </summary>
        Size DialogMaximumDimensions { get; }

        /// <summary>
        /// Dialog size, alongside the minimum and maximum dimensions above.
        /// </summary>
        Size DialogDimensions { get; }

        /// <summary>
        /// Gets the dialog commands.
        /// </summary>
        UICollection<IUICommand> Commands { get; }

        /// <summary>
        /// Gets the mini banners.
        /// </summary>
        UICollection<IMiniBanner> MiniBanners { get; }

        /// <summary>
        /// Gets or sets a value indicating whether the width and height of the window's size are kept together while resizing.  
        /// </summary>
        bool KeepAspectRatio { get; set; }

        /// <summary>
        /// Whether the dialog stays on top.
        /// </summary>
        bool IsTopmost { get; }
    }
}
