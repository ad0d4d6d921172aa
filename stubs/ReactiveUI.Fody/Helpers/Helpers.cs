// Stand-in for ReactiveUI.Fody.Helpers (not served): the attributes the weaver stand-in acts on, and ToPropertyEx.
using System.Linq.Expressions;
using System.Reactive.Concurrency;
using System.Reflection;

namespace ReactiveUI.Fody.Helpers
{
    /// <summary>The property's setter raises PropertyChanging/PropertyChanged when the value changes (woven).</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class ReactiveAttribute : Attribute
    {
    }

    /// <summary>The property reads an ObservableAsPropertyHelper set by <see cref="ObservableAsPropertyExtensions.ToPropertyEx{TObj,TRet}"/> (woven).</summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public sealed class ObservableAsPropertyAttribute : Attribute
    {
    }

    public static class ObservableAsPropertyExtensions
    {
        /// <summary>
        /// Makes the observable the source of the [ObservableAsProperty] property: the helper is stored in the
        /// field the weaver added for the property ("$" + its name), which its getter reads.
        /// </summary>
        public static ObservableAsPropertyHelper<TRet> ToPropertyEx<TObj, TRet>(
            this IObservable<TRet> item,
            TObj source,
            Expression<Func<TObj, TRet>> property,
            TRet initialValue = default!,
            bool deferSubscription = false,
            IScheduler? scheduler = null)
            where TObj : ReactiveObject
        {
            var result = item.ToProperty(source, property, initialValue, deferSubscription, scheduler);
            var member = property.Body is UnaryExpression { Operand: MemberExpression unary } ? unary.Member : ((MemberExpression)property.Body).Member;
            FindHelperField(source.GetType(), member.Name).SetValue(source, result);
            return result;
        }

        /// <summary>
        /// The form without an initial value (the property starts at default).
        /// </summary>
        public static ObservableAsPropertyHelper<TRet> ToPropertyEx<TObj, TRet>(
            this IObservable<TRet> item,
            TObj source,
            Expression<Func<TObj, TRet>> property,
            bool deferSubscription,
            IScheduler? scheduler = null)
            where TObj : ReactiveObject
            => item.ToPropertyEx(source, property, default!, deferSubscription, scheduler);

        private static FieldInfo FindHelperField(Type type, string propertyName)
        {
            for (var current = type; current != null; current = current.BaseType)
            {
                var field = current.GetField("$" + propertyName, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly);
                if (field != null)
                    return field;
            }

            throw new InvalidOperationException($"{type} has no woven [ObservableAsProperty] property {propertyName}.");
        }
    }
}
