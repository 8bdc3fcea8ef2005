using System.Windows;
using System.Windows.Controls;
using ZenveTec.Settings;

namespace ZenveTec
{
    /// <summary>
    /// Interaction logic for AdvancedLoggingEventControl.xaml
    /// </summary>
    public partial class AdvancedLoggingEventControl : UserControl
    {
        /// <summary>
        /// Builds the control from its XAML. One instance edits the start event and one the stop
        /// event of AdvancedLoggingSettings, through the properties below.
        /// </summary>
        public AdvancedLoggingEventControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The parameter whose value is tested; its source and parameter are edited in place.
        /// </summary>
        public static readonly DependencyProperty ParameterProperty = DependencyProperty.Register("Parameter", typeof(ParameterProperties), typeof(AdvancedLoggingEventControl), new FrameworkPropertyMetadata((PropertyChangedCallback)null));
        public ParameterProperties Parameter
        {
            get { return (ParameterProperties)GetValue(ParameterProperty); }
            set { SetValue(ParameterProperty, value); }
        }

        /// <summary>
        /// The condition, written back to the bound settings property.
        /// </summary>
        public static readonly DependencyProperty ConditionProperty = DependencyProperty.Register("Condition", typeof(LogCondition), typeof(AdvancedLoggingEventControl), new FrameworkPropertyMetadata(default(LogCondition), FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
        public LogCondition Condition
        {
            get { return (LogCondition)GetValue(ConditionProperty); }
            set { SetValue(ConditionProperty, value); }
        }

        /// <summary>
        /// The range the condition compares against; its limits are edited in place.
        /// </summary>
        public static readonly DependencyProperty RangeProperty = DependencyProperty.Register("Range", typeof(MinMax), typeof(AdvancedLoggingEventControl), new FrameworkPropertyMetadata((PropertyChangedCallback)null));
        public MinMax Range
        {
            get { return (MinMax)GetValue(RangeProperty); }
            set { SetValue(RangeProperty, value); }
        }

        /// <summary>
        /// Seconds the condition must hold, written back to the bound settings property.
        /// </summary>
        public static readonly DependencyProperty TruePeriodProperty = DependencyProperty.Register("TruePeriod", typeof(double), typeof(AdvancedLoggingEventControl), new FrameworkPropertyMetadata(0d, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
        public double TruePeriod
        {
            get { return (double)GetValue(TruePeriodProperty); }
            set { SetValue(TruePeriodProperty, value); }
        }
    }
}
