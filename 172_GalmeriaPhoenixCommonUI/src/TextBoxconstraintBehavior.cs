/*
 * Validates a TextBox's text around each edit by predicting the text that an input would produce
 * and running the inherited constraints on it. Typed text, Space and optionally Enter, pastes,
 * Backspace and Delete, and an emptied box run the DuringUserInput step; losing keyboard focus
 * runs WhenUserFinishesInput. A passing result whose value differs from the prediction replaces
 * the text asynchronously and cancels the input. A failing result can reject the input, restore
 * the last valid text, or clear the box on focus loss. suppressUpdate is raised around
 * programmatic text changes so that the handlers ignore the events those changes cause.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
// No part holds this namespace: using Phoenix.Application.CommonUI.ValueConstraintAttributes;

namespace Galmeria.Phoenix.CommonUI
{
    public class TextBoxConstraintBehavior : InputConstraintBehavior<TextBox>
    {
        /// <summary>
        /// When true, each run during input records messages and sets the highlight; it defaults to
        /// true.
        /// </summary>
        public static readonly DependencyProperty NotifyResultProperty = DependencyProperty.Register(nameof(NotifyResult),
           typeof(bool), typeof(TextBoxConstraintBehavior), new PropertyMetadata(true));

        public bool NotifyResult
        {
            get => (bool)GetValue(NotifyResultProperty);
            set => SetValue(NotifyResultProperty, value);
        }

        public static readonly DependencyProperty RejectInputIfFailedProperty = DependencyProperty.Register(
            nameof(RejectInputIfFailed),
            typeof(bool), typeof(TextBoxConstraintBehavior), new PropertyMetadata(false));

        public bool RejectInputIfFailed
        {
            get => (bool)GetValue(RejectInputIfFailedProperty);
            set => SetValue(RejectInputIfFailedProperty, value);
        }

        public static readonly DependencyProperty ClearTextIfFailedProperty = DependencyProperty.Register(nameof(ClearTextIfFailed),
           typeof(bool), typeof(TextBoxConstraintBehavior), new PropertyMetadata(false));

        public bool ClearTextIfFailed
        {
            get => (bool)GetValue(ClearTextIfFailedProperty);
            set => SetValue(ClearTextIfFailedProperty, value);
        }

        public static readonly DependencyProperty DontAllowNewLinesIfFailedProperty = DependencyProperty.Register(nameof(DontAllowNewLinesIfFailed),
           typeof(bool), typeof(TextBoxConstraintBehavior), new PropertyMetadata(false));

        public bool DontAllowNewLinesIfFailed
        {
            get => (bool)GetValue(DontAllowNewLinesIfFailedProperty);
            set => SetValue(DontAllowNewLinesIfFailedProperty, value);
        }

        /// <summary>
        /// True while an input method editor is on; during composition the handlers use the text
        /// recorded in OnTextChanged instead of predicting insertion at the caret.
        /// </summary>
        private static bool IsImeActive => InputMethod.Current != null &&
                                           InputMethod.Current.ImeState == InputMethodState.On;

        /// <summary>
        /// Text that Undo restores. It is updated at load, whenever proposed text passes
        /// validation, when the text is rewritten, and when it is cleared.
        /// </summary>
        private string lastValidText = string.Empty;
        /// <summary>
        /// The latest non-empty text seen while the IME is on; it is used as the candidate text in
        /// OnPreviewTextInput.
        /// </summary>
        private string lastTextSetByIme;
        /// <summary>
        /// A counter rather than a flag, so nested programmatic updates keep the handlers
        /// suppressed until the outermost one ends.
        /// </summary>
        private int suppressUpdate = 0;

        protected override ApplyResult ApplyConstraints(object value, ApplyStep applyStep, bool notifyResult)
        {
            // to prevent validating string.Empty as int for example we validate null
            // value passed as string.Empty
            return base.ApplyConstraints(string.IsNullOrEmpty(value.ToString()) ? null : value, applyStep, notifyResult);
        }

        protected override void OnAttached()
        {
            base.OnAttached();
            AttachEvents();
        }

        protected override void OnDetaching()
        {
            DetachEvents();
            base.OnDetaching();
        }
        
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // Seeds both stored texts with the loaded text and validates it with notifyResult
            // false, so no messages or highlight appear before the user types; the result is
            // discarded.
            lastValidText = AssociatedObject.Text;
            lastTextSetByIme = AssociatedObject.Text;
            ApplyConstraints(lastValidText, ApplyStep.Always, false);
        }

        private void AttachEvents()
        {
            // Each subscription here has a matching removal in DetachEvents, and the two must stay
            // in step.
            AssociatedObject.Loaded += OnLoaded;
            AssociatedObject.PreviewKeyDown += OnPreviewKeyDown;
            AssociatedObject.KeyUp += OnKeyUp;
            AssociatedObject.TextChanged += OnTextChanged;
            AssociatedObject.PreviewTextInput += OnPreviewTextInput;
            DataObject.AddPastingHandler(AssociatedObject, OnClipboardPaste);
            AssociatedObject.LostKeyboardFocus += OnLostKeyboardFocus;
        }

        private void DetachEvents()
        {
            AssociatedObject.Loaded -= OnLoaded;
            AssociatedObject.LostKeyboardFocus -= OnLostKeyboardFocus;
            DataObject.RemovePastingHandler(AssociatedObject, OnClipboardPaste);
            AssociatedObject.PreviewTextInput -= OnPreviewTextInput;
            AssociatedObject.TextChanged -= OnTextChanged;
            AssociatedObject.KeyUp -= OnKeyUp;
            AssociatedObject.PreviewKeyDown -= OnPreviewKeyDown;
        }

        private void OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (suppressUpdate > 0)
            {
                return;
            }
            
            // Only these keys are predicted here; Enter maps to Environment.NewLine and is checked
            // only when DontAllowNewLinesIfFailed is set.
            var specialKeys = new Dictionary<Key, string>()
                              {
                                  { Key.Space, " " },
                              };

            if (DontAllowNewLinesIfFailed)
            {
                specialKeys.Add(Key.Enter, Environment.NewLine);
            }

            if (!specialKeys.ContainsKey(e.Key))
            {
                return;
            }

            var newText = GetNewTextValue(specialKeys[e.Key]);
            var applyResult = ApplyConstraints(newText, ApplyStep.DuringUserInput, NotifyResult);
            // Marked handled when the constrained value is about to replace the text, so the key
            // is not inserted on top of it.
            if (TryApplyConstrainedValue(applyResult, newText))
            {
                e.Handled = true;
            }

            // A failing result blocks the key only when RejectInputIfFailed is set; otherwise the
            // invalid text goes in and is only reported.
            if (!applyResult.IsValid && RejectInputIfFailed)
            {
                e.Handled = true;
            }
        }

        private void OnKeyUp(object sender, KeyEventArgs e)
        {
            if (suppressUpdate > 0)
            {
                return;
            }

            // Backspace and Delete are checked on KeyUp against text that is already edited, so a
            // rejected deletion has to be reverted with Undo.
            if (e.Key == Key.Back || e.Key == Key.Delete)
            {
                var applyResult = ApplyConstraints(AssociatedObject.Text, ApplyStep.DuringUserInput, NotifyResult);
                if (TryApplyConstrainedValue(applyResult, AssociatedObject.Text))
                {
                    e.Handled = true;
                }

                if (!applyResult.IsValid && RejectInputIfFailed)
                {
                    Undo();
                    e.Handled = true;
                }
            }
        }

        private void OnTextChanged(object sender, TextChangedEventArgs e)
        {
            if (suppressUpdate > 0)
            {
                return;
            }

            if (IsImeActive && !string.IsNullOrEmpty(AssociatedObject.Text))
            {
                // While composing, each non-empty text is kept for OnPreviewTextInput to validate.
                lastTextSetByIme = AssociatedObject.Text;
            }

            // Emptying the box by any edit is validated here as empty input, which the override
            // passes on as null.
            if (!IsImeActive && string.IsNullOrEmpty(AssociatedObject.Text))
            {
                var applyResult = ApplyConstraints(string.Empty, ApplyStep.DuringUserInput, NotifyResult);
                TryApplyConstrainedValue(applyResult, AssociatedObject.Text);
            }
        }

        private void OnPreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            if (suppressUpdate > 0)
            {
                return;
            }

            // Without the IME the candidate is a caret insertion: with text "12", the caret at 1
            // and "3" typed, the candidate is "132".
            var newText = IsImeActive ? lastTextSetByIme : GetNewTextValue(e.Text);
            var applyResult = ApplyConstraints(newText, ApplyStep.DuringUserInput, NotifyResult);
            if (TryApplyConstrainedValue(applyResult, newText))
            {
                e.Handled = true;
            }
            
            if (!applyResult.IsValid && RejectInputIfFailed)
            {
                // Under the IME the candidate is text the box already holds, so blocking the event
                // alone would not revert it, and the box is reset to lastValidText as well.
                if (IsImeActive)
                {
                    Undo();
                }
                
                e.Handled = true;
            }
        }

        private void OnClipboardPaste(object sender, DataObjectPastingEventArgs dopea)
        {
            if (suppressUpdate > 0)
            {
                return;
            }

            // The pasted data is turned into a string with ToString, then inserted at the caret or
            // over the selection before it is validated.
            var newText = GetNewTextValue(dopea.SourceDataObject.GetData(dopea.FormatToApply).ToString()!);
            var applyResult = ApplyConstraints(newText, ApplyStep.DuringUserInput, NotifyResult);
            if (TryApplyConstrainedValue(applyResult, newText))
            {
                // CancelCommand stops the paste, either because the constrained text is being
                // written instead or because the paste failed and rejection is on.
                dopea.CancelCommand();
            }

            if (!applyResult.IsValid && RejectInputIfFailed)
            {
                dopea.CancelCommand();
            }
        }
        
        private void Undo()
        {
            if (!string.Equals(AssociatedObject.Text, lastValidText))
            {
                // Raising suppressUpdate keeps the TextChanged caused by this assignment from
                // being handled again.
                suppressUpdate++;
                AssociatedObject.Text = lastValidText;
                suppressUpdate--;
            }
        }
        
        private void OnLostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            if (suppressUpdate > 0)
            {
                return;
            }

            // With ClearTextIfFailed the check runs without notification, because a failure clears
            // the text instead of marking it.
            var notifyResult = !ClearTextIfFailed;
            var applyResult = ApplyConstraints(AssociatedObject.Text, ApplyStep.WhenUserFinishesInput, notifyResult);
            TryApplyConstrainedValue(applyResult, AssociatedObject.Text);
            
            if (!applyResult.IsValid && ClearTextIfFailed)
            {
                AssociatedObject.Text = string.Empty;
                // Reset as well, so a later Undo does not bring back text from before the failed
                // entry.
                lastValidText = string.Empty;
            }
        }

        /// <summary>
        /// Predicts the text after inserting text: any selection is removed first and the insertion
        /// goes at its start, otherwise at the caret. With "abcd", "bc" selected (start 1, length
        /// 2) and "X", Remove gives "ad" and Insert gives "aXd".
        /// </summary>
        private string GetNewTextValue(string text)
        {
            var currentText = AssociatedObject.Text;

            var caretIndex = AssociatedObject.CaretIndex;
            var selectionLength = AssociatedObject.SelectionLength;
            if (selectionLength > 0)
            {
                var selectionStart = AssociatedObject.SelectionStart;
                currentText = currentText.Remove(selectionStart, selectionLength);
                caretIndex = selectionStart;
            }

            return currentText.Insert(caretIndex, text);
        }

        /// <summary>
        /// Returns true only when the result is valid and its value's text differs from the
        /// prediction; it then records that text as lastValidText and queues the rewrite on the
        /// dispatcher, so the rewrite runs after the current event. A valid, unchanged result only
        /// records newText, and an invalid one leaves lastValidText alone.
        /// </summary>
        private bool TryApplyConstrainedValue(ApplyResult applyResult, string newText)
        {
            if (applyResult.IsValid &&
                applyResult.ConstrainedValue != null &&
                !string.Equals(applyResult.ConstrainedValue.ToString(), newText))
            {
                lastValidText = applyResult.ConstrainedValue.ToString();
                Dispatcher.BeginInvoke(() =>
                {
                    suppressUpdate++;
                    AssociatedObject.Text = applyResult.ConstrainedValue.ToString();
                    // Pushes the rewritten text to any bound source at once rather than waiting
                    // for the binding's own trigger, then moves the caret to the end of the new
                    // text.
                    AssociatedObject.GetBindingExpression(TextBox.TextProperty)?.UpdateSource();
                    AssociatedObject.Select(AssociatedObject.Text.Length, 0);
                    suppressUpdate--;
                });
                return true;
            }

            if (applyResult.IsValid)
            {
                lastValidText = newText;
            }

            return false;
        }
    }
}
