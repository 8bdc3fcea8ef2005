// Stand-in for the outside library's Racelogic.WPF.Controls.ExpressionBuilder (not served by any registry).
// An editor for a maths expression: holds its text and the channels it may use, and finds the channels it uses.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Racelogic.WPF.Controls
{
    public class ExpressionBuilder : UserControl
    {
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register(
            nameof(Text), typeof(string), typeof(ExpressionBuilder),
            new FrameworkPropertyMetadata(string.Empty, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnTextChanged));

        public static readonly DependencyProperty StandardChannelsProperty = DependencyProperty.Register(
            nameof(StandardChannels), typeof(ChannelSelections), typeof(ExpressionBuilder), new PropertyMetadata(null, OnChannelsChanged));

        public static readonly DependencyProperty AdditionalChannelsProperty = DependencyProperty.Register(
            nameof(AdditionalChannels), typeof(ChannelSelections), typeof(ExpressionBuilder), new PropertyMetadata(null, OnChannelsChanged));

        public static readonly DependencyProperty ErrorProperty = DependencyProperty.Register(
            nameof(Error), typeof(string), typeof(ExpressionBuilder),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        private readonly TextBox editor;

        public ExpressionBuilder()
        {
            editor = new TextBox { AcceptsReturn = false, TextWrapping = TextWrapping.Wrap };
            editor.TextChanged += (s, e) => Text = editor.Text;
            Content = editor;
        }

        /// <summary>Why the expression cannot be evaluated, or null when it can (each channel it uses taken as 1).</summary>
        public string Error
        {
            get => (string)GetValue(ErrorProperty);
            set => SetValue(ErrorProperty, value);
        }

        /// <summary>The expression, e.g. "std_Speed * 2 + add_Oil_temp".</summary>
        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        /// <summary>The standard channels; the expression names them with the prefix "std_".</summary>
        public ChannelSelections StandardChannels
        {
            get => (ChannelSelections)GetValue(StandardChannelsProperty);
            set => SetValue(StandardChannelsProperty, value);
        }

        /// <summary>The other channels (vehicle bus signals, other maths channels); named with the prefix "add_".</summary>
        public ChannelSelections AdditionalChannels
        {
            get => (ChannelSelections)GetValue(AdditionalChannelsProperty);
            set => SetValue(AdditionalChannelsProperty, value);
        }

        /// <summary>Whether the log function may take a base as its second argument.</summary>
        public bool AllowLogX_Y { get; set; }

        /// <summary>Whether trigonometric functions take and give degrees rather than radians.</summary>
        public bool IsInDegrees { get; set; }

        /// <summary>Setting true checks the expression at once and refreshes ElementsUsed.</summary>
        public bool ForceCheckForErrors
        {
            get => false;
            set
            {
                if (value)
                {
                    FindElementsUsed();
                }
            }
        }

        /// <summary>The channels the expression names, each once, in the order of the channel lists.</summary>
        public ReadOnlyCollection<ExpressionElement> ElementsUsed { get; private set; } = new ReadOnlyCollection<ExpressionElement>(new List<ExpressionElement>());

        /// <summary>
        /// Reads the text again from its binding (e.g. after the data context changed) and shows it in the editor.
        /// </summary>
        public void SetText()
        {
            BindingExpression binding = GetBindingExpression(TextProperty);
            binding?.UpdateTarget();
            if (editor.Text != Text)
            {
                editor.Text = Text ?? string.Empty;
            }

            FindElementsUsed();
        }

        private static void OnTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var builder = (ExpressionBuilder)d;
            string text = (string)e.NewValue ?? string.Empty;
            if (builder.editor.Text != text)
            {
                builder.editor.Text = text;
            }

            // The bound expression takes the new text before it is checked, so the check's verdict is the last word.
            builder.GetBindingExpression(TextProperty)?.UpdateSource();
            builder.FindElementsUsed();
        }

        private static void OnChannelsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((ExpressionBuilder)d).FindElementsUsed();
        }

        private void FindElementsUsed()
        {
            var used = new List<ExpressionElement>();
            string text = Text ?? string.Empty;
            AddUsed(used, text, StandardChannels, ExpressionElementType.CanSignalStandard);
            AddUsed(used, text, AdditionalChannels, ExpressionElementType.CanSignalAdditional);
            ElementsUsed = new ReadOnlyCollection<ExpressionElement>(used);
            try
            {
                new Racelogic.MathsChannel.ExpressionEvaluator(text, true).Evaluate(used.ToDictionary(u => u.InsertText, u => (object)1.0));
                Error = null;
            }
            catch (Exception e)
            {
                Error = e.Message;
            }
        }

        private static void AddUsed(List<ExpressionElement> used, string text, ChannelSelections channels, ExpressionElementType type)
        {
            if (channels == null)
            {
                return;
            }

            foreach (ChannelSelection channel in channels)
            {
                var element = new ExpressionElement(channel.Name, channel.Name, channel.Units, type);
                if (ContainsWord(text, element.InsertText) && !used.Exists(u => u.InsertText == element.InsertText))
                {
                    used.Add(element);
                }
            }
        }

        /// <summary>True when <paramref name="word"/> stands in the text with no letter, digit or '_' on either side.</summary>
        private static bool ContainsWord(string text, string word)
        {
            int index = text.IndexOf(word, StringComparison.Ordinal);
            while (index >= 0)
            {
                int end = index + word.Length;
                bool startOk = index == 0 || !IsNameChar(text[index - 1]);
                bool endOk = end == text.Length || !IsNameChar(text[end]);
                if (startOk && endOk)
                {
                    return true;
                }

                index = text.IndexOf(word, index + 1, StringComparison.Ordinal);
            }

            return false;
        }

        private static bool IsNameChar(char c)
        {
            return char.IsLetterOrDigit(c) || c == '_';
        }
    }
}
