/*
 * Registers NewAudiogramView with NewAudiogramViewModel as a view factory named NewAudiogramView
 * for the ModalDialogRegion when the singleton module is initialized.
 */
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.GenieViews.NewAudiogram;

[Export(typeof(IPhoenixModule), IsSingleton = true)]
public class NewAudiogramDialogModule : Module
{
    [ImportingConstructor]
    public NewAudiogramDialogModule(IModuleSupport moduleSupport)
        : base(moduleSupport)
    {
    }

    public override void Initialize() => RegisterViewFactory<NewAudiogramView, NewAudiogramViewModel>("NewAudiogramView", "ModalDialogRegion");
}
