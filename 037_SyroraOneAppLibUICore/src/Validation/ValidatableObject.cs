/*
 * Holds a value together with a set of validation rules and reports whether the value passes them,
 * exposing the first failing rule's error. Rules are added fluently through AddRule, and
 * validation runs only when ValidationCommand executes or ForceValidation is called; setting Value
 * does not trigger it here. A new object starts valid, with no error.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Syrora.OneApp.Lib.InternalFramework;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;

namespace Syrora.OneApp.Lib.UI.Core.Validation;

[Open]
public class ValidatableObject<T> : ReactiveObject
{
    private readonly HashSet<IValidationRule<T>> _validations;
    public ICommand ValidationCommand { get; }

    public ValidatableObject()
    {
        Value = default!;
        IsValid = true;
        // Rules are compared by runtime type, so a second rule of the same class is treated as a
        // duplicate even if it is configured differently.
        _validations = new HashSet<IValidationRule<T>>(new ValidationRuleTypeEqualityComparer());

        ValidationCommand = ReactiveCommand.Create(Validate);
    }

    [Reactive] public bool IsValid { get; protected set; }
    [Reactive] public T Value { get; set; }
    [Reactive] public string? Error { get; protected set; }

    public ValidatableObject<T> AddRule(IValidationRule<T> rule)
    {
        var added = _validations.Add(rule);
        if (!added)
        {
            // Rejects the duplicate instead of silently ignoring it; success returns this so calls
            // can be chained.
            throw new ArgumentException($"Rule of type {rule.GetType()} was already added to this ValidationObject");
        }

        return this;
    }

    public void ForceValidation()
    {
        Validate();
    }

    protected virtual void Validate()
    {
        // The first rule in set enumeration order that rejects Value wins; for example, if A
        // passes and B fails, Error becomes B's message and IsValid false. With no rules, or when
        // all pass, Error is null and IsValid true.
        var invalidRule = _validations.FirstOrDefault(v => !v.Validate(Value));
        Error = invalidRule?.ValidationError;
        IsValid = invalidRule == null;
    }

    private sealed class ValidationRuleTypeEqualityComparer : IEqualityComparer<IValidationRule>
    {
        public bool Equals(IValidationRule? x, IValidationRule? y)
        {
            return x?.GetType() == y?.GetType();
        }

        public int GetHashCode(IValidationRule obj)
        {
            return obj.GetType().GetHashCode();
        }
    }
}
