using Autofac;
using Syrora.SoundStudio.Data;
using Syrora.SoundStudio.Logic.Contracts;
using Syrora.SoundStudio.Player;
using Syrora.SoundStudio.Registration;
using Syrora.SoundStudio.UI.Infrastructure.Windows;
using Syrora.SoundStudio.UI.Services;

namespace Syrora.SoundStudio.UI
{
    public class UIModule : AutoRegisteringModule
    {
        protected override void Load(ContainerBuilder builder)
        {
            // The base load runs the automatic registrations first. The explicit registration
            // after it then takes precedence for IFileOpenService.
            base.Load(builder);

            // Register the components requiring custom registration

            // Registered as the interface, so the service's class is loaded only when it is resolved.
            builder.Register<IFileOpenService>(c => new FileOpenService(c.Resolve<MainWindow>(), c.Resolve<ISupportedAudioFormats>(), c.Resolve<IHcpSettingsManager>(), c.Resolve<IFileSystemService>(), c.Resolve<IMessageDialogService>())).SingleInstance();
        }
    }
}
