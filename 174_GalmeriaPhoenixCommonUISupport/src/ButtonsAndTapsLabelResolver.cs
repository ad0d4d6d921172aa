/*
 * Supplies the task pane label that resolvers are looked up by through the Id below, choosing
 * between two string resources. When no instrument is selected it returns an empty label.
 * Otherwise it asks the local controls support whether a tap-call control is available for the
 * current fitting session and picks the buttons-and-taps text or the buttons-only text. All four
 * dependencies are lazy, so they are first resolved when GetLabel runs.
 */
using Galmeria.Phoenix.BusinessLogic.Office;
using Galmeria.Phoenix.Composition;
using System;
using System.Windows;
using Galmeria.Phoenix.CommonUI.Core;
using Galmeria.Phoenix.CommonUI.Support.LocalControls;

namespace Galmeria.Phoenix.CommonUI.Support
{
    [Export(typeof(ILabelResolver), IsSingleton = true)]
    public class ButtonsAndTapsLabelResolver : ILabelResolver
    {
        private readonly Lazy<IProvideFittingSession> provideFittingSession;
        private readonly Lazy<IPhoenixStringResolver> stringResolver;
        private readonly Lazy<ISelectionSupport> selectionSupport;
        private readonly Lazy<ILocalControlsSupport> localControlsSupport;

        public string Id => "LabelResolver.ButtonsAndTaps.Label";

        [ImportingConstructor]
        public ButtonsAndTapsLabelResolver(
            Lazy<IProvideFittingSession> provideFittingSession,
            Lazy<IPhoenixStringResolver> stringResolver,
            Lazy<ISelectionSupport> selectionSupport,
            Lazy<ILocalControlsSupport> localControlsSupport)
        {
            this.provideFittingSession = provideFittingSession;
            this.stringResolver = stringResolver;
            this.selectionSupport = selectionSupport;
            this.localControlsSupport = localControlsSupport;
        }

        public string GetLabel()
        {
            // The empty label comes back before the session or control lookups are touched.
            if (!this.selectionSupport.Value.HasAnyInstrument)
            {
                return string.Empty;
            }

            string label;
            // The session id comes from the fitting session provider on each call, so the label
            // follows whatever session is current.
            if (this.localControlsSupport.Value.HasTapCallControlAvailable(this.provideFittingSession.Value.SessionId, null))
            {
                label = this.stringResolver.Value.GetString("String.Shell.TaskPane.Task.ZENTATRA.ButtonsAndTaps.Label");
            }
            else
            {
                label = this.stringResolver.Value.GetString("String.Shell.TaskPane.Task.ZENTATRA.Buttons.Label");
            }

            return label;
        }
    }
}
