/*
 * Declares a device monitor contract: a Start and Stop pair, a settable ChangeDeviceHost, and a
 * read-only flag telling whether a change-device dialog is currently displayed. Implementations
 * decide what the monitoring does.
 */
using System;
using System.ComponentModel;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Threading;
using Autofac;
using Syrora.SoundStudio.Logic.Contracts;
using Syrora.SoundStudio.Player;
using Syrora.SoundStudio.Registration;
using Syrora.SoundStudio.UI.Dialogs.ChangeDevice;
using Syrora.SoundStudio.UI.Infrastructure.Dialogs;
using Syrora.SoundStudio.UI.Infrastructure.Navigation;
using Syrora.SoundStudio.UI.Pages.Settings;
using ReactiveUI;
using WinForms = System.Windows.Forms;

namespace Syrora.SoundStudio.UI.Services
{
    public interface IAudioDeviceMonitor
    {
        IChangeDeviceHost ChangeDeviceHost { get; set; }

        bool IsChangeDeviceDialogBeingDisplayed { get; }

        void Start();

        void Stop();

    }
}
