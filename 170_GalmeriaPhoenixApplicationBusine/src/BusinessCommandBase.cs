using System;
using Galmeria.Phoenix.Application.ApplicationCore;

namespace Galmeria.Phoenix.Application.BusinessTierFacade
{
    /// <summary>
    /// Base of the business commands BusinessLogicCommands builds without arguments: always available and
    /// executable; the work is done on the current fitting context, read from the service locator as
    /// LoadNoahDataCommand does.
    /// </summary>
    internal abstract class BusinessCommandBase : IPhoenixCommand
    {
        public event EventHandler CanExecuteChanged = (object sender, EventArgs args) => { };

        public abstract string Id { get; }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public bool IsAvailable()
        {
            return true;
        }

        public abstract void Execute(object parameter);

        protected static T Get<T>()
        {
            return ServiceLocator.Current.GetInstance<T>();
        }

        protected static FittingContext CurrentContext
        {
            get { return Get<IFittingContextController>().GetCurrentContext(); }
        }
    }
}
