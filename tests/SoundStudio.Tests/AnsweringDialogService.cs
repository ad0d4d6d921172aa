using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Forms;
using Autofac;
using Syrora.SoundStudio.UI.Infrastructure.Dialogs;

namespace SoundStudio.Tests
{
    /// <summary>
    /// Stands for the main window's dialog host and the user at it (the program's DialogService is WPF): opens a
    /// dialog as the service does, lets the test answer it and closes it once answered.
    /// </summary>
    internal sealed class AnsweringDialogService : IDialogService
    {
        private readonly ILifetimeScope scope;

        public AnsweringDialogService(ILifetimeScope scope)
        {
            this.scope = scope;
        }

        public Action<DialogViewModel> Answer { get; set; }

        public List<DialogViewModel> Shown { get; } = new List<DialogViewModel>();

        public void SetDialogHost(DialogHost host)
        {
        }

        public bool CanShowDialog<T>(T dialogViewModel) => true;

        public async Task<DialogResult> ShowDialog<T>(T dialogViewModel = null) where T : DialogViewModel
        {
            var dialog = dialogViewModel ?? scope.Resolve<T>();
            Shown.Add(dialog);
            dialog.OnOpen();
            Answer(dialog);
            var result = await dialog.Close;
            dialog.OnClose();
            return result.DialogResult;
        }
    }
}
