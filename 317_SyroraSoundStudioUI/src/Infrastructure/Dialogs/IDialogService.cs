/*
 * Declares the dialog service: a dialog host is set first, CanShowDialog tests a view model, and
 * ShowDialog awaits a DialogViewModel, optionally null, for a DialogResult.
 */
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using Autofac;
using Syrora.SoundStudio.Registration;

namespace Syrora.SoundStudio.UI.Infrastructure.Dialogs
{
    public interface IDialogService
    {
        void SetDialogHost(DialogHost host);

        bool CanShowDialog<T>(T dialogViewModel);

        Task<System.Windows.Forms.DialogResult> ShowDialog<T>(T dialogViewModel = null) where T : DialogViewModel;

    }
}
