/*
 * A UICommand that carries a graphic key given at construction. The command, availability check,
 * optional event aggregator and synchronization context are passed straight to the base class.
 */
namespace Galmeria.Phoenix.GenieCustomControls
{
    using System;
    using System.Windows.Input;

    using Galmeria.Phoenix.Application.ApplicationCore;
    using Galmeria.Phoenix.CommonUI;

    /// <summary>
    /// <see cref="UICommand"/> with a <see cref="UICommand.GraphicKey"/>.
    /// </summary>
    public class UICommandWithGraphicKey : UICommand
    {
        public UICommandWithGraphicKey(ICommand command, Func<bool> isAvailable, string graphicKey, Lazy<IEventAggregator> eventAggregator = null, IUiSynchronizationContext uiSynchronizationContext = null)
            : base(command, isAvailable, eventAggregator, uiSynchronizationContext)
        {
            // Assigned only after the base constructor returns.
            this.GraphicKey = graphicKey;
        }
    }
}
