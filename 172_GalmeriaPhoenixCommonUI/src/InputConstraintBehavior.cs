/*
 * Base for behaviors that run a list of constraints over a control's input and publish the
 * outcome. Constraints run in list order, each receiving the value the previous one produced, and
 * only those whose step is Always or matches the requested step run. Errors go into the shared
 * container under ErrorGroup. The group's list and a failure flag are exposed on the control
 * itself through attached properties.
 */
using System.Windows;
using Microsoft.Xaml.Behaviors;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
// No part holds this namespace: using Phoenix.Application.CommonUI.ValueConstraintAttributes;

namespace Galmeria.Phoenix.CommonUI
{
    public abstract class InputConstraintBehavior<T> : Behavior<T> where T : Control
    {
        public static readonly DependencyProperty ConstraintsProperty = DependencyProperty.Register(nameof(Constraints),
            typeof(List<Constraint>), typeof(InputConstraintBehavior<T>));
        
        public List<Constraint> Constraints
        {
            get => (List<Constraint>)GetValue(ConstraintsProperty);
            set => SetValue(ConstraintsProperty, value);
        }
        
        public static readonly DependencyProperty ErrorsProperty = DependencyProperty.Register(nameof(Errors),
            typeof(ConstraintErrorsContainer), typeof(InputConstraintBehavior<T>), new PropertyMetadata(null));

        public ConstraintErrorsContainer Errors
        {
            get => (ConstraintErrorsContainer)GetValue(ErrorsProperty);
            set => SetValue(ErrorsProperty, value);
        }

        public static readonly DependencyProperty ErrorGroupProperty = DependencyProperty.Register(nameof(ErrorGroup),
            typeof(string), typeof(InputConstraintBehavior<T>), new PropertyMetadata(null));

        public string ErrorGroup
        {
            get => (string)GetValue(ErrorGroupProperty);
            set => SetValue(ErrorGroupProperty, value);
        }

        /// <summary>
        /// Registered as attached and read or written on AssociatedObject rather than on the
        /// behavior, so the control carries the flag; the accessors work only once the behavior is
        /// attached.
        /// </summary>
        public static readonly DependencyProperty HighlightErrorsProperty = DependencyProperty.RegisterAttached(
            nameof(HighlightErrors), typeof(bool), typeof(InputConstraintBehavior<T>), new FrameworkPropertyMetadata(false));

        public bool HighlightErrors
        {
            get => (bool)AssociatedObject.GetValue(HighlightErrorsProperty);
            set => AssociatedObject.SetValue(HighlightErrorsProperty, value);
        }

        public static readonly DependencyProperty ErrorListProperty = DependencyProperty.RegisterAttached(nameof(ErrorList),
            typeof(UICollection<string>), typeof(InputConstraintBehavior<T>), new PropertyMetadata(null));

        public UICollection<string> ErrorList
        {
            get => (UICollection<string>)AssociatedObject.GetValue(ErrorListProperty);
            set => AssociatedObject.SetValue(ErrorListProperty, value);
        }
        
        /// <summary>
        /// Gives each instance its own list; the property has no default value, so without this
        /// Constraints would start null.
        /// </summary>
        protected InputConstraintBehavior()
        {
            Constraints = new List<Constraint>();
        }

        protected virtual ApplyResult ApplyConstraints(object value, ApplyStep applyStep, bool notifyResult)
        {
            var applySucceeded = true;
            // Clears the group first so that only errors from this run remain; ClearErrors throws
            // if ErrorGroup was never added to the container.
            Errors?.ClearErrors(ErrorGroup);

            Constraints?.Where(constraint => constraint.ApplyStep is ApplyStep.Always || constraint.ApplyStep == applyStep).ForEach(constraint =>
            {
                var result = constraint.Apply(value, System.Globalization.CultureInfo.CurrentCulture);
                // The constrained value is carried forward even when the result is invalid, so
                // later constraints see the rewritten value.
                value = result.ConstrainedValue;
                if (result.IsValid)
                {
                    return;
                }
                
                applySucceeded = false;
                // A failure always clears the success flag, but a message is recorded only when
                // notifyResult is set and content is present; the content is cast to string.
                if (notifyResult && Errors != null && result.ErrorContent != null)
                {
                    Errors.AddError(ErrorGroup, (string)result.ErrorContent);
                }
            });

            if (Errors != null && ErrorGroup != null)
            {
                if (Errors.ContainsErrorGroup(ErrorGroup))
                {
                    // Points ErrorList at the group's list, so the control shows the errors from
                    // this run.
                    ErrorList = Errors[ErrorGroup];
                }
                else
                {
                    ErrorList = null;
                }
            }

            // With notifyResult false, the previous highlight is left as it was.
            if (notifyResult)
            {
                HighlightErrors = !applySucceeded;
            }

            // The result carries no error content, because messages live only in the container.
            // Suppose the first constraint rewrites the value and passes, and the second fails:
            // the result is invalid but holds the rewritten value.
            return new ApplyResult(applySucceeded, value, null);
        }
    }
}
