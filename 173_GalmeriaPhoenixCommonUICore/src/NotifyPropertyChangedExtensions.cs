/*
 * Raises PropertyChanged through a handler the caller passes in, named either explicitly, by the
 * calling member's name, or by a property-access lambda whose member name is read from the
 * expression tree.
 */
namespace Galmeria.Phoenix.CommonUI.Core
{
    using System;
    using System.Linq.Expressions;
    using System.Runtime.CompilerServices;
    using System.ComponentModel;

    /// <summary>
    /// Contains extensions to raise the property changed event.
    /// </summary>
    public static class NotifyPropertyChangedExtensions
    {
        /// <summary>
        /// When propertyName is null, the compiler-filled caller name is used; e.g. called with no
        /// name from the setter of Title, the event carries "Title".
        /// </summary>
        public static void Raise(this INotifyPropertyChanged sender, PropertyChangedEventHandler eventHandler, string propertyName = null, [CallerMemberName] string autoPropertyName = null)
        {
            // A null handler means no subscribers, so nothing is raised.
            if (eventHandler == null)
            {
                return;
            }

            if (propertyName == null)
            {
                propertyName = autoPropertyName;
            }

            // An IndexOutOfRangeException thrown by any subscriber is swallowed; other exceptions
            // reach the caller.
            try
            {
                eventHandler(sender, new PropertyChangedEventArgs(propertyName));
            }
            catch (IndexOutOfRangeException)
            {
            }
        }

        /// <summary>
        /// Raises the event with reflection, adds a bit of overhead.
        /// </summary>
        /// <example>sender.Raise(eventHandler, () => SomeProperty);</example>
        public static void Raise<T>(this INotifyPropertyChanged sender, PropertyChangedEventHandler eventHandler, Expression<Func<T>> propertyExpression)
        {
            // Only a member-access body such as () => SomeProperty is accepted; a method call or
            // constant body throws ArgumentException.
            var memberExpression = propertyExpression.Body as MemberExpression;
            if (memberExpression == null)
            {
                throw new ArgumentException("'propertyExpression' should be a member expression");
            }

            // The member's owner must be a constant, as when an instance captures this; a static
            // property has no owner expression and throws.
            var target = memberExpression.Expression as ConstantExpression;
            if (target == null)
            {
                throw new ArgumentException("'propertyExpression' body should be a constant expression");
            }

            // Passing a non-null name means the "Raise" value given for autoPropertyName is never
            // used.
            Raise(sender, eventHandler, memberExpression.Member.Name, "Raise");
        }
    }
}
