// Stand-in for the outside suite's number edit boxes in ActiproSoftware.Windows.Controls.Editors (not served by any registry).
// A text box that holds a nullable number kept within Minimum..Maximum; typed text is taken on Enter or on leaving the box.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace ActiproSoftware.Windows.Controls.Editors
{
    public abstract class EditBoxBase<T> : ContentControl where T : struct, IComparable<T>
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
            nameof(Value), typeof(T?), typeof(EditBoxBase<T>),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnValueChanged, CoerceValue));

        public static readonly DependencyProperty MinimumProperty = DependencyProperty.Register(
            nameof(Minimum), typeof(T), typeof(EditBoxBase<T>), new PropertyMetadata(default(T), OnRangeChanged));

        public static readonly DependencyProperty MaximumProperty = DependencyProperty.Register(
            nameof(Maximum), typeof(T), typeof(EditBoxBase<T>), new PropertyMetadata(default(T), OnRangeChanged));

        private readonly TextBox textBox;

        protected EditBoxBase(T minimum, T maximum)
        {
            Minimum = minimum;
            Maximum = maximum;
            textBox = new TextBox();
            textBox.LostFocus += (s, e) => Commit();
            textBox.KeyDown += (s, e) =>
            {
                if (e.Key == Key.Enter)
                {
                    Commit();
                }
            };
            Content = textBox;
        }

        /// <summary>The number held, or null when the box is empty; always within Minimum..Maximum.</summary>
        public T? Value
        {
            get => (T?)GetValue(ValueProperty);
            set => SetValue(ValueProperty, value);
        }

        public T Minimum
        {
            get => (T)GetValue(MinimumProperty);
            set => SetValue(MinimumProperty, value);
        }

        public T Maximum
        {
            get => (T)GetValue(MaximumProperty);
            set => SetValue(MaximumProperty, value);
        }

        protected abstract bool TryParse(string text, out T value);

        protected abstract string Format(T value);

        private static object CoerceValue(DependencyObject d, object baseValue)
        {
            if (baseValue == null)
            {
                return null;
            }

            var box = (EditBoxBase<T>)d;
            T value = (T)baseValue;
            if (value.CompareTo(box.Minimum) < 0)
            {
                return box.Minimum;
            }

            if (value.CompareTo(box.Maximum) > 0)
            {
                return box.Maximum;
            }

            return value;
        }

        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((EditBoxBase<T>)d).ShowValue();
        }

        private static void OnRangeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            d.CoerceValue(ValueProperty);
        }

        /// <summary>Takes the typed text: empty clears the value, a number is kept within range, anything else is undone.</summary>
        private void Commit()
        {
            string text = textBox.Text.Trim();
            if (text.Length == 0)
            {
                Value = null;
            }
            else if (TryParse(text, out T parsed))
            {
                Value = parsed;
            }

            ShowValue();
        }

        private void ShowValue()
        {
            if (textBox == null)
            {
                return;
            }

            T? value = Value;
            textBox.Text = value.HasValue ? Format(value.Value) : string.Empty;
        }
    }
}
