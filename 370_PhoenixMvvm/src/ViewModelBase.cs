using System;
using System.ComponentModel;
using System.Linq.Expressions;

namespace Phoenix.Mvvm
{
    /// <summary>
    /// Base of the installer's view models: raises PropertyChanged for a property named by an
    /// expression such as () => this.IsSelected.
    /// </summary>
    public abstract class ViewModelBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged<T>(Expression<Func<T>> property)
        {
            var member = property.Body as MemberExpression ?? throw new ArgumentException("The expression must name a property.", nameof(property));
            RaisePropertyChanged(member.Member.Name);
        }

        protected void RaisePropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
