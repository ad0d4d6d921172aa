/*
 * Base class for change-notifying view models: properties can keep their values in a shared
 * name-keyed dictionary through SetBackingValue and GetBackingValue, and a setter passes its own
 * name to the notification path only when the stored value changes. Extra notifications can be
 * sent by explicit name, by lambda member expressions, or for every public property carrying a
 * given attribute.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
// using Galmeria.Phoenix.ApplicationCore;

namespace Galmeria.Phoenix.CommonUI.Core {
    public class NotifyPropertyChanged : INotifyPropertyChanged {
        #region Implementation of INotifyPropertyChanged

        /// <summary>
        /// Starts with an empty handler, so the event is never null before subscribers attach.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged = delegate { };

        #endregion

        #region Methods
        /// <summary>
        /// An explicit name wins; called bare from a setter of Title, the compiler supplies
        /// "Title".
        /// </summary>
        protected void RaisePropertyChanged(string propertyName = null, [CallerMemberName] string autoPropertyName = null) => this.Raise(PropertyChanged, propertyName ?? autoPropertyName);

        /// <summary>
        /// Raises the change of each property named by a member expression (() => this.Property); null entries are skipped.
        /// </summary>
        protected void RaisePropertyChanged(System.Linq.Expressions.Expression<Func<object>> property, params System.Linq.Expressions.Expression<Func<object>>[] moreProperties) {
            foreach (var expression in new[] { property }.Concat(moreProperties).Where(e => e != null)) {
                // A value-type property boxed to object wraps its member access in a Convert node,
                // so the operand is unwrapped; any other body shape fails the cast below.
                var body = expression.Body is System.Linq.Expressions.UnaryExpression unary ? unary.Operand : expression.Body;
                this.RaisePropertyChanged(((System.Linq.Expressions.MemberExpression)body).Member.Name);
            }
        }

        protected bool SetBackingValue<TProperty>(TProperty value, [CallerMemberName] string autoPropertyName = null) {
            if (autoPropertyName == null) {
                throw new ArgumentNullException(nameof(autoPropertyName));
            }


            // The first set of a name always stores and notifies; value types compare by Equals (5
            // to 5 is no change), reference types by identity.
            if (!this.properties.TryGetValue(autoPropertyName, out object oldValue) ||
                (typeof(TProperty).IsValueType && !EqualityComparer<TProperty>.Default.Equals((TProperty) oldValue, value)) ||
                (!typeof(TProperty).IsValueType && oldValue != (object) value)) {
                this.properties[autoPropertyName] = value;
                this.RaisePropertyChanged(autoPropertyName);
                return true;
            }

            return false;
        }

        protected TProperty GetBackingValue<TProperty>([CallerMemberName] string autoPropertyName = null) {
            if (autoPropertyName == null) {
                throw new ArgumentNullException(nameof(autoPropertyName));
            }

            // A name never set yields default(TProperty), such as 0 or null, without storing it.
            if (!this.properties.TryGetValue(autoPropertyName, out object value)) {
                return default(TProperty);
            }
            return (TProperty)value;
        }

        protected static IEnumerable<T> GetMembersWithDefinedAttribute<T>(Type attributeType, IEnumerable<T> members) where T : MemberInfo {
            // Inherited attributes count.
            return members.Where(prop => Attribute.GetCustomAttribute(prop, attributeType, true) != null);
        }

        protected void RaisePropertyChangedOnDecoratedMembers(Type attributeType) {
            foreach (PropertyInfo property in GetMembersWithDefinedAttribute(attributeType, GetType().GetProperties())) {
                this.RaisePropertyChanged(property.Name);
            }
        }
        #endregion
        #region Data Members
        /// <summary>
        /// Keyed by the caller's member name.
        /// </summary>
        readonly Dictionary<string, object> properties = new Dictionary<string, object>();
        #endregion
    }
}
