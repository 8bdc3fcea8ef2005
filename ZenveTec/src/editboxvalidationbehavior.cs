/*
 * Adds an attached property that gives Actipro Int32EditBox and DoubleEditBox controls live range
 * and format validation while the user types. Setting the property to true hooks GotFocus. On the
 * first focus where the control's inner TextBox can be found, the focus handler removes itself and
 * adds a TextChanged handler. Each text change runs ValidateRawText, which marks or clears a
 * validation error on the Value binding. The error message says which value will be saved.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;

namespace ZenveTec
{
    public static class EditBoxValidationBehavior
    {
        public static readonly DependencyProperty EnableLiveValidationProperty =
            DependencyProperty.RegisterAttached("EnableLiveValidation", typeof(bool), typeof(EditBoxValidationBehavior), new PropertyMetadata(false, OnEnableLiveValidationChanged));

        public static void SetEnableLiveValidation(DependencyObject obj, bool value)
        {
            obj.SetValue(EnableLiveValidationProperty, value);
        }

        public static bool GetEnableLiveValidation(DependencyObject obj)
        {
            return (bool)obj.GetValue(EnableLiveValidationProperty);
        }

        private static void OnEnableLiveValidationChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Only a change to true does anything, and elements other than the two edit box types
            // are ignored.
            if ((bool)e.NewValue)
            {
                if (d is ActiproSoftware.Windows.Controls.Editors.Int32EditBox intEditBox)
                {
                    AttachHandler(intEditBox);
                }
                else if (d is ActiproSoftware.Windows.Controls.Editors.DoubleEditBox doubleEditBox)
                {
                    AttachHandler(doubleEditBox);
                }
            }
        }

        private static void AttachHandler(ActiproSoftware.Windows.Controls.Editors.Int32EditBox editBox)
        {
            // Declared as null first so the lambda can refer to itself and unsubscribe once the
            // TextBox has been found.
            RoutedEventHandler gotFocus = null;
            gotFocus = (s, args) =>
            {
                // Deferred at Background priority so the edit box's template has been applied
                // before its visual tree is searched. If no TextBox is found yet, the handler
                // stays attached and tries again on the next focus.
                editBox.Dispatcher.BeginInvoke(new Action(() =>
                {
                    var textBox = FindChild<TextBox>(editBox);
                    if (textBox != null)
                    {
                        editBox.GotFocus -= gotFocus;
                        textBox.TextChanged += (sender, _) =>
                        {
                            // When Value is null, Minimum is reported as the value that will be
                            // saved.
                            ValidateRawText(editBox.Value ?? editBox.Minimum, editBox.Maximum, editBox.Minimum, editBox.GetBindingExpression(ActiproSoftware.Windows.Controls.Editors.Int32EditBox.ValueProperty), textBox.Text);
                        };
                    }
                }), DispatcherPriority.Background);
            };
            editBox.GotFocus += gotFocus;
        }

        /// <summary>
        /// Same sequence as the Int32EditBox overload, but for DoubleEditBox and its double Value
        /// binding.
        /// </summary>
        private static void AttachHandler(ActiproSoftware.Windows.Controls.Editors.DoubleEditBox editBox)
        {
            RoutedEventHandler gotFocus = null;
            gotFocus = (s, args) =>
            {
                editBox.Dispatcher.BeginInvoke(new Action(() =>
                {
                    var textBox = FindChild<TextBox>(editBox);
                    if (textBox != null)
                    {
                        editBox.GotFocus -= gotFocus;
                        textBox.TextChanged += (sender, _) =>
                        {
                            ValidateRawText(editBox.Value ?? editBox.Minimum, editBox.Maximum, editBox.Minimum, editBox.GetBindingExpression(ActiproSoftware.Windows.Controls.Editors.DoubleEditBox.ValueProperty), textBox.Text);
                        };
                    }
                }), DispatcherPriority.Background);
            };
            editBox.GotFocus += gotFocus;
        }

        /// <summary>
        /// Depth-first search that tests each child before descending into it. It returns the first
        /// element of type T found, or null when there is none.
        /// </summary>
        private static T FindChild<T>(DependencyObject parent) where T : DependencyObject
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i);
                if (child is T t)
                    return t;

                var result = FindChild<T>(child);
                if (result != null)
                    return result;
            }
            return null;
        }

        /// <summary>
        /// The checks run in order and the first one that fails sets the message: empty text,
        /// unparsable text, above maximum, below minimum. Example with minimum 0 and maximum 100:
        /// "150" reports the too-large error and says 100 will be saved. "abc" says the current
        /// value will be saved, and "50" clears the error.
        /// </summary>
        private static void ValidateRawText<T>(T value, T maximum, T minimum, System.Windows.Data.BindingExpression bindingExpression, string rawText) where T : struct, IComparable<T>
        {
            string errorMessage = null;

            if (string.IsNullOrEmpty(rawText))
            {
                errorMessage = Racelogic.WPF.Controls.Properties.Resources.EmptyValidationError + "." + Environment.NewLine + string.Format(Properties.Resources.ValueSavedToTheSceneWillBe, value);
            }
            else if (!TryParse(rawText, out T parsed))
            {
                errorMessage = Properties.Resources.PleaseEnterAValidNumber + Environment.NewLine + string.Format(Properties.Resources.ValueSavedToTheSceneWillBe, value);
            }
            else if (parsed.CompareTo(maximum) > 0)
            {
                errorMessage = string.Format(Racelogic.WPF.Controls.Properties.Resources.TooLargeValidationError, maximum) + Environment.NewLine + string.Format(Properties.Resources.ValueSavedToTheSceneWillBe, maximum);
            }
            else if (parsed.CompareTo(minimum) < 0)
            {
                errorMessage = string.Format(Racelogic.WPF.Controls.Properties.Resources.TooSmallValidationError, minimum) + Environment.NewLine + string.Format(Properties.Resources.ValueSavedToTheSceneWillBe, minimum);
            }

            if (errorMessage != null)
            {
                // The DataErrorValidationRule instance only serves as the rule the error is
                // attributed to. MarkInvalid attaches the error to the binding, and
                // Validation.HasError stays true until ClearInvalid runs.
                var error = new ValidationError(
                    new DataErrorValidationRule(),
                    bindingExpression)
                {
                    ErrorContent = errorMessage
                };

                Validation.MarkInvalid(bindingExpression, error);
            }
            else
            {
                Validation.ClearInvalid(bindingExpression);
            }
        }

        /// <summary>
        /// Convert.ChangeType parses with the current culture. Any exception makes this return
        /// false with value left at default, for example bad format or an Int32 overflow such as
        /// "99999999999".
        /// </summary>
        private static bool TryParse<T>(string text, out T value)
        {
            value = default;
            try
            {
                value = (T)Convert.ChangeType(text, typeof(T));
                return true;
            }
            catch
            {
                return false;
            }
        }
    }
}
