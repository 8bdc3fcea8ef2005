/*
 * Exposes a MinMax range and a log condition as bindable dependency properties for the
 * value-editing markup; the code-behind only builds the control from its XAML.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using ZenveTec.Settings;

namespace ZenveTec
{
    /// <summary>
    /// Interaction logic for AdvancedLoggingValueControl.xaml
    /// </summary>
    public partial class AdvancedLoggingValueControl : UserControl
    {
        public AdvancedLoggingValueControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// No change callback is registered, so assigning a new MinMax just swaps the reference and
        /// nothing here reacts.
        /// </summary>
        public static readonly DependencyProperty RangeProperty = DependencyProperty.Register("Range", typeof(MinMax), typeof(AdvancedLoggingValueControl), new FrameworkPropertyMetadata((PropertyChangedCallback)null));
        public MinMax Range
        {
            get { return (MinMax)GetValue(RangeProperty); }
            set { SetValue(RangeProperty, value); }
        }
        /// <summary>
        /// Unlike the event control's Condition, this one is not two-way by default, so a binding
        /// needs Mode=TwoWay to write back.
        /// </summary>
        public static readonly DependencyProperty ConditionProperty = DependencyProperty.Register("Condition", typeof(LogCondition), typeof(AdvancedLoggingValueControl), new FrameworkPropertyMetadata((PropertyChangedCallback)null));
        public LogCondition Condition
        {
            get { return (LogCondition)GetValue(ConditionProperty); }
            set { SetValue(ConditionProperty, value); }
        }
    }
}
