/*
 * Tapping an outgoing message shows or hides a status row by animating the second grid row's
 * height between 0 and 20 over 150 ms.
 */
using System.Diagnostics.CodeAnalysis;

namespace Syrora.OneApp.Lib.UI.VisualLayer.Controls;

public sealed partial class ChatOutgoingMessage
{
    #region Constants

    private const int statusHeight = 20;
    private const int statusAnimationDuration = 150;

    #endregion

    #region Fields

    private bool _statusShown;

    #endregion

    public ChatOutgoingMessage()
    {
        InitializeComponent();
    }

    #region Methods

    private void OnMessageTapped(object sender, EventArgs e)
    {
        var start = _statusShown ? statusHeight : 0;
        var end = _statusShown ? 0 : statusHeight;

        // The flag flips before the animation starts, so each tap reverses the last one: a closed
        // row animates 0 to 20, and the next tap animates 20 to 0.
        _statusShown = !_statusShown;

        var animation = new Animation(d =>
        {
            containerGrid.RowDefinitions[1].Height = new GridLength(d);
        }, start, end);

        animation.Commit(this, nameof(OnMessageTapped), length: statusAnimationDuration);
    }

    #endregion
}
