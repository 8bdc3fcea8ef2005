/*
 * Draws a live line graph of one or two test-value traces over a sliding time window, on a
 * background with an optional zero line. Each trace has a MinMaxTestValue range whose change
 * events drive the graph: a new TestValue is appended to that trace's sample list, and a new
 * Minimum or Maximum resets the test values and clears history while the element is selected. The
 * sample lists are capped at MaxSamples, which is derived from TimeWindowSeconds and the auto-test
 * interval, so changing the window also trims history. RenderGraph is shared by on-screen
 * rendering and the dynamic layer, and it maps samples to pixels through DrawTrace.
 */
using Racelogic.Utilities;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Xml.Linq;
using ZenveTec.Settings;

namespace ZenveTec
{
    /// <summary>
    /// Interaction logic for GraphElement.xaml
    /// </summary>
    public partial class GraphElement : Element, ISupportsAutoTestValue, IGraphElement
    {
        #region --- Public/Internal Members ---

        #region Internal Field/Constant

        /// <summary>
        /// Hides the base counter so graph save names are numbered on their own; GetUniqueSaveName
        /// passes it by ref to generate names with the "Graph_" prefix.
        /// </summary>
        internal static new int Count = 0;
        internal static readonly Size DefaultSize;

        internal static readonly Color DefaultBackgroundColour = Color.FromArgb(128, 0, 0, 0);
        internal static readonly Color DefaultLineColour = Colors.Lime;
        internal static readonly Color DefaultLine2Colour = Colors.Red;
        internal static readonly Color DefaultAxisColour = Colors.White;

        internal static readonly bool DefaultTransparent = true;
        internal static readonly double DefaultMaximum = 100;
        internal static readonly double DefaultMinimum = -100;
        internal static readonly double DefaultTimeWindowSeconds = 10;

        /// <summary>
        /// Bounds enforced by the TimeWindowSeconds setter; a value outside them is ignored rather
        /// than clamped.
        /// </summary>
        public static readonly double MaximumTimeWindowSeconds = 600;
        public static readonly double MinimumTimeWindowSeconds = 0.1f;

        internal static readonly int DefaultTraceThickness = 2;

        #endregion Internal Field/Constant

        static GraphElement()
        {
            // The static constructor reads application resources on first use of the type, so
            // Application.Current must already hold "GeneralSettings" and the two size entries;
            // 1920x1080 output uses NewElementSize, any other format uses NewElementSize720.
            double size = ((GeneralSettings)Application.Current.Resources["GeneralSettings"]).Video.Format == VideoFormatType.Hd1920x1080
                ? (double)Application.Current.Resources["NewElementSize"]
                : (double)Application.Current.Resources["NewElementSize720"];
            // The default graph is twice as wide as it is tall; for example a size of 300 gives
            // 300 x 150.
            DefaultSize = new Size(Convert.ToInt32(size), Convert.ToInt32(size / 2));
        }

        #region Constructor/Destructor

        internal GraphElement()
            : base(ElementType.Graph)
        {
            SaveName = GetUniqueSaveName();
            IsBackgroundTransparent = DefaultTransparent;
            Width = DefaultSize.Width;
            Height = DefaultSize.Height;

            // Both ranges are subscribed before InitializeComponent so that test-value updates
            // feed the sample lists from the start; Dispose removes these same handlers.
            range.PropertyChanged += Range_PropertyChanged;
            range2.PropertyChanged += Range2_PropertyChanged;

            InitializeComponent();
        }

        private void Range_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // A TestValue change records a sample, while a limit change resets both traces because
            // old samples were scaled to the old limits.
            switch (e.PropertyName)
            {
                case "TestValue":
                    AddSample(range.TestValue);
                    InvalidateVisual();
                    break;

                // For a selected element this re-centres the test values and clears both sample
                // lists; when the element is not selected the history is kept and only a repaint
                // happens.
                case "Minimum":
                case "Maximum":
                    ResetTestValue(IsSelected);
                    InvalidateVisual();
                    break;
            }
        }

        private void Range2_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Mirrors Range_PropertyChanged for the second trace, feeding samples2; a limit change
            // still resets both traces.
            switch (e.PropertyName)
            {
                case "TestValue":
                    AddSample2(range2.TestValue);
                    InvalidateVisual();
                    break;

                case "Minimum":
                case "Maximum":
                    ResetTestValue(IsSelected);
                    InvalidateVisual();
                    break;
            }
        }

        #endregion Constructor/Destructor

        #region Auto Test Value Methods / Properties

        private AutoTestValue automaticTestValue;
        /// <summary>
        /// Created lazily on first access and drives both ranges together, so one auto-test run
        /// animates both traces.
        /// </summary>
        public AutoTestValue AutomaticTestValue =>
            automaticTestValue ?? (automaticTestValue = new AutoTestValue(new List<MinMaxTestValue> { range, range2 }, 0, false, 100));

        #endregion Auto Test Value Methods / Properties


        #region General Element Methods / Properties

        #region Fields

        /// <summary>
        /// Limits and current test value of the first trace; the second trace uses range2 only when
        /// it does not share trace 1's Y axis.
        /// </summary>
        private MinMaxTestValue range = new MinMaxTestValue(DefaultMinimum, DefaultMaximum);
        private MinMaxTestValue range2 = new MinMaxTestValue(DefaultMinimum, DefaultMaximum);

        #endregion Fields

        #region Properties

        /// <summary>
        /// Each colour setter notifies bindings, repaints, and flags the element as changed so the
        /// edit counts as unsaved.
        /// </summary>
        public Color BackgroundColour
        {
            get { return backgroundColour; }
            set
            {
                backgroundColour = value;
                RaisePropertyChanged();
                InvalidateVisual();
                RaiseOnHasChanged();
            }
        }
        public Color LineColour
        {
            get { return lineColour; }
            set
            {
                lineColour = value;
                RaisePropertyChanged();
                InvalidateVisual();
                RaiseOnHasChanged();
            }
        }

        public Color Line2Colour
        {
            get { return line2Colour; }
            set
            {
                line2Colour = value;
                RaisePropertyChanged();
                InvalidateVisual();
                RaiseOnHasChanged();
            }
        }


        public Color AxisColour
        {
            get { return axisColour; }
            set
            {
                axisColour = value;
                RaisePropertyChanged();
                InvalidateVisual();
                RaiseOnHasChanged();
            }
        }


        /// <summary>
        /// Gets or sets the size of the time window in seconds.
        /// Value is limited between 0.1 and 600 seconds.
        /// </summary>
        public double TimeWindowSeconds
        {
            get { return timeWindowSeconds; }
            set
            {
                // Both bounds are inclusive, so 0.1 and 600 are accepted; any other value leaves
                // the window unchanged with no notification.
                if (value >= MinimumTimeWindowSeconds && value <= MaximumTimeWindowSeconds)
                {
                    timeWindowSeconds = value;
                    RaisePropertyChanged();
                    // Only the first trace's list is trimmed here; samples2 is trimmed on its next
                    // AddSample2 call.
                    TrimSamples(); // Trim existing samples to match new window size
                    InvalidateVisual();
                    RaiseOnHasChanged();
                }
            }
        }

        public int TraceThickness
        {
            get { return traceThickness; }
            set
            {
                // Accepts thicknesses from 1 to 10; any other value is silently ignored.
                if (value > 0 && value <= 10)
                {
                    traceThickness = value;
                    RaisePropertyChanged();
                    InvalidateVisual();
                    RaiseOnHasChanged();
                }
            }
        }

        public bool HasSecondTrace
        {
            get { return hasSecondTrace; }
            set
            {
                // Assigning dataSource2 a fresh ParameterProperties discards any previously chosen
                // second data source, whatever the new value is.
                hasSecondTrace = value;
                RaisePropertyChanged();

                //Regenerate DataSource2 to force datasource combobox to refresh
                dataSource2 = new ParameterProperties(ElementType);

                InvalidateVisual();
                RaiseOnHasChanged();

                RaisePropertyChanged("DataSource2");
            }
        }

        public bool SecondTraceUsesTrace1Yaxis
        {
            get { return secondTraceUsesTrace1Yaxis; }
            set
            {
                secondTraceUsesTrace1Yaxis = value;
                RaisePropertyChanged();
                InvalidateVisual();
                RaiseOnHasChanged();

                // When the second trace switches to its own axis it starts from trace 1's limits;
                // setting these Range2 properties fires Range2_PropertyChanged, which can reset
                // test values and clear samples.
                if (!value)
                {
                    Range2.Maximum = Range.Maximum;
                    Range2.Minimum = Range.Minimum;
                }
            }
        }

        public bool ShowZeroAxis
        {
            get { return showZeroAxis; }
            set
            {
                showZeroAxis = value;
                RaisePropertyChanged();
                InvalidateVisual();
            }
        }

        public ParameterProperties DataSource2 { get => dataSource2; }

        /// <summary>
        /// The element counts as changed if its own properties or either range's limits changed, so
        /// saving must clear all three, which ClearHasChanged does.
        /// </summary>
        public override bool HasChanged
        {
            get => base.HasChanged || range.HasChanged || range2.HasChanged;
            protected set => base.HasChanged = value;
        }

        public MinMaxTestValue Range => range;
        public MinMaxTestValue Range2 => range2;

        #endregion Properties

        #region Methods

        protected override bool CanSelectBackgroundImage => false;

        public override void Dispose()
        {
            base.Dispose();
            range.PropertyChanged -= Range_PropertyChanged;
            range2.PropertyChanged -= Range2_PropertyChanged;
        }

        #endregion Methods
        #endregion General Element Methods / Properties

        #region IUndo Methods / Properties
        public override bool IsOkToSave => true;
        #endregion IUndo Methods / Properties

        #region Element Methods / Properties

        #region Methods

        /// <summary>
        /// Sets each test value to the midpoint of its range, e.g. -100..100 gives 0, then clears
        /// the list; the clear comes after the assignment so that any sample the change handler
        /// records for the midpoint is dropped.
        /// </summary>
        public void ResetTestValue(bool elementIsSelected)
        {
            if (elementIsSelected)
            {
                Range.TestValue = (range.Minimum + range.Maximum) / 2;
                samples.Clear();
                Range2.TestValue = (range2.Minimum + range2.Maximum) / 2;
                samples2.Clear();
            }
        }

        /// <summary>
        /// The dynamic layer draws at the given location, while OnRender draws at the default
        /// origin of the element's own surface.
        /// </summary>
        protected override void GetDynamicLayerImage(DrawingContext ctx, Point location)
        {
            RenderGraph(ctx, location);
        }

        protected internal override string GetUniqueSaveName(List<Element> elements = null)
        {
            return GetUniqueSaveName("Graph_", ref Count, elements);
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            RenderGraph(drawingContext);
        }

        internal override void ClearHasChanged()
        {
            base.ClearHasChanged();
            Range.ClearHasChanged();
            Range2.ClearHasChanged();
        }

        internal void Initialise(Point newLocation, GraphElement graphElement)
        {
            // Copies another graph's settings with no group and empty data-source names; Range2 is
            // passed as given, and the Parameter is copied separately below.
            Initialise(newLocation, graphElement.IsBackgroundTransparent, graphElement.BackgroundImage, null, graphElement.Range, graphElement.Range2, graphElement.BackgroundColour, graphElement.LineColour, graphElement.Line2Colour, graphElement.AxisColour, graphElement.TimeWindowSeconds, graphElement.TraceThickness, graphElement.HasSecondTrace, "", "", null, null);
            // Runs synchronously on the UI thread because it touches Parameter, Width and Height.
            Application.Current.Dispatcher.Invoke(() =>
            {
                LoadParameterProperties("", null, graphElement.Parameter, null);
                Width = graphElement.Width;
                Height = graphElement.Height;
            });

            // Cleared last so that a freshly copied element does not start out marked as changed.
            ClearHasChanged();
        }

        internal void Initialise(Point location, bool isTransparent, string backgroundImage, XAttribute group, MinMax range, MinMax range2, Color backgroundColour, Color lineColour, Color line2Colour, Color axisColour, double timeWindowSeconds, int traceThickness, bool hasSecondTrace, string secondDataSource, string dataSource, List<VciBin> vciBins, Size? size, string obdPid = null, string obdPid2 = null)
        {
            // The whole load runs synchronously on the UI thread, and most values go straight into
            // backing fields, so the setters' notifications and their HasChanged flagging do not
            // fire.
            Application.Current.Dispatcher.Invoke(() =>
            {
                LoadDefaultProperties(location, backgroundImage, isTransparent, dataSource, group, vciBins, size, obdPid);
                // These go through MinMaxTestValue properties, so Range_PropertyChanged does run
                // for them.
                this.range.Minimum = range.Minimum;
                this.range.Maximum = range.Maximum;

                // A null range2 means the second trace shares trace 1's axis, and range2 is then
                // set to the defaults -100..100.
                if (range2 == null)
                {
                    secondTraceUsesTrace1Yaxis = true;
                    range2 = new MinMax(DefaultMinimum, DefaultMaximum);
                }
                else
                {
                    secondTraceUsesTrace1Yaxis = false;
                }

                this.range2.Minimum = range2.Minimum;
                this.range2.Maximum = range2.Maximum;
                this.backgroundColour = backgroundColour;
                this.lineColour = lineColour;
                this.line2Colour = line2Colour;
                this.axisColour = axisColour;
                // The zero axis is shown only when the axis colour is not fully transparent; an
                // alpha of 0 hides it.
                showZeroAxis = axisColour.A > 0;
                this.timeWindowSeconds = timeWindowSeconds;
                this.traceThickness = traceThickness;
                this.hasSecondTrace = hasSecondTrace;
                // Loaded last, after hasSecondTrace is set; any failure to resolve it falls back
                // to an empty ParameterProperties.
                LoadDataSource2(secondDataSource, vciBins, obdPid2);
                InvalidateVisual();
            });
        }
        #endregion Methods
        #endregion Element Methods / Properties
        #region IGraphElement Member
        /// <summary>
        /// Explicit interface members expose the parameters and both axes' limits as plain values.
        /// </summary>
        IParameterProperties IGraphElement.Parameter => Parameter;
        IParameterProperties IGraphElement.DataSource2 => DataSource2;
        double IGraphElement.RangeMinimum => Range.Minimum;
        double IGraphElement.RangeMaximum => Range.Maximum;
        double IGraphElement.Range2Minimum => Range2.Minimum;
        double IGraphElement.Range2Maximum => Range2.Maximum;

        #endregion IGraphElement Member

        #endregion --- Public/Internal Members ---

        #region --- Private Members ---

        #region Private Field

        private ParameterProperties dataSource2 = new ParameterProperties(ElementType.Graph);

        #endregion Private Field

        #region Private Methods / Properties

        /// <summary>
        /// Loads the parameter properties.
        /// </summary>
        /// <param name="dataSource">The data source.</param>
        /// <param name="vciBins">The vci bins.</param>
        private void LoadDataSource2(string dataSource, List<VciBin> vciBins, string obdPid = null)
        {
            // VVBHD.LoadDataSource may return null; replacing it keeps DataSource2 non-null for
            // bindings and the interface.
            dataSource2 = VVBHD.LoadDataSource(dataSource, ElementType, vciBins, obdPid);
            if (dataSource2 == null)
            {
                dataSource2 = new ParameterProperties(ElementType);
            }

            RaisePropertyChanged("DataSource2");
        }

        #endregion Private Methods / Properties
        #endregion --- Private Members ---

        #region --- Protected Members ---

        #endregion --- Protected Members ---

        #region --- Internal Members ---

        #region Internal Field/Constant

        #endregion Internal Field/Constant

        #region Internal Methods / Properties


        #endregion Internal Methods / Properties
        #endregion --- Internal Members ---

        #region Graining data collection
        private bool hasSecondTrace = false;
        private bool secondTraceUsesTrace1Yaxis = true;
        private bool showZeroAxis = true;

        private Color backgroundColour = DefaultBackgroundColour;
        private Color lineColour = DefaultLineColour;
        private Color line2Colour = DefaultLine2Colour;
        private Color axisColour = DefaultAxisColour;
        private double timeWindowSeconds = DefaultTimeWindowSeconds;
        private int traceThickness = DefaultTraceThickness;
        /// <summary>
        /// Oldest-first histories of test values, one per trace; index 0 is drawn at the left edge.
        /// </summary>
        private List<double> samples = new List<double>();
        private List<double> samples2 = new List<double>();

        private void AddSample(double value)
        {
            samples.Add(value);
            TrimSamples();
        }

        /// <summary>
        /// Drops the oldest samples until the list fits the window, so a shorter window discards
        /// history from the left.
        /// </summary>
        private void TrimSamples()
        {
            while (samples.Count > MaxSamples)
            {
                samples.RemoveAt(0);
            }
        }

        private void AddSample2(double value)
        {
            samples2.Add(value);
            TrimSamples2();
        }

        private void TrimSamples2()
        {
            while (samples2.Count > MaxSamples)
            {
                samples2.RemoveAt(0);
            }
        }

        /// <summary>
        /// Calculates the maximum number of samples to be able to display the timewindow specified
        /// </summary>
        private int MaxSamples => Convert.ToInt32((TimeWindowSeconds * 1000) / AutoTestValue.Interval_ms);

        private void RenderGraph(DrawingContext drawingContext, Point location = default)
        {
            double width = ActualWidth;
            double height = ActualHeight;

            // Nothing is drawn before layout has given the element a positive size.
            if (width <= 0 || height <= 0)
                return;

            // Draw background
            var backgroundBrush = new SolidColorBrush(backgroundColour);
            drawingContext.DrawRectangle(backgroundBrush, null, new Rect(location.X, location.Y, width, height));

            // Calculate range
            double range = this.range.Maximum - this.range.Minimum;


            if (ShowZeroAxis && range > 0 && this.range.Minimum < 0 && this.range.Maximum > 0)
            {
                // The zero line sits Maximum/span of the height down from the top; for -100..100
                // and a height of 150 it is 75 px down.
                double zeroY = location.Y + height * (this.range.Maximum / range); // Invert Y-axis rendering

                Pen axisPen = new Pen(new SolidColorBrush(axisColour), 1.0);
                drawingContext.DrawLine(axisPen, new Point(location.X, zeroY), new Point(location.X + width, zeroY));
            }

            // Draw the graph
            if (samples.Count > 1)
            {
                // At least two samples are needed, because each segment joins a sample to the one
                // before it.
                DrawTrace(drawingContext, samples, lineColour, location, width, height, this.range.Minimum, this.range.Maximum, range);
            }
            if (HasSecondTrace && samples2.Count > 1)
            {
                if (SecondTraceUsesTrace1Yaxis)
                {
                    // The second trace is lifted by a tenth of the span before clamping, e.g. +20
                    // for a 200 span, which keeps it from lying exactly on trace 1.
                    double yOffset = range / 10;
                    DrawTrace(drawingContext, samples2, line2Colour, location, width, height, this.range.Minimum, this.range.Maximum, range, yOffset);

                }
                else
                {
                    // Reuses the local span for range2's limits; this.range is no longer needed at
                    // this point.
                    range = range2.Maximum - range2.Minimum;
                    double yOffset = range / 10;
                    DrawTrace(drawingContext, samples2, line2Colour, location, width, height, range2.Minimum, range2.Maximum, range, yOffset);
                }
            }
        }

        private void DrawTrace(DrawingContext drawingContext, List<double> tracesamples, Color colour, Point location, double width, double height, double traceMin, double traceMax, double rangeSpan, double offset = 0)
        {
            // Returns on a zero or negative span, which avoids dividing by zero and drawing an
            // inverted trace.
            if (tracesamples.Count < 2 || rangeSpan <= 0)
                return;

            Pen pen = new Pen(new SolidColorBrush(colour), traceThickness);
            pen.StartLineCap = PenLineCap.Round;
            pen.EndLineCap = PenLineCap.Round;

            // Spacing assumes a full window, so a partly filled list occupies only the left part;
            // for example a width of 300 and 101 max samples gives 3 px per sample.
            double xStep = width / (MaxSamples - 1);
            for (int i = 1; i < tracesamples.Count; i++)
            {
                double x1 = location.X + (i - 1) * xStep;
                double x2 = location.X + (i) * xStep;

                // Values, including the offset, are clamped to traceMin..traceMax so that a line
                // never leaves the plot area.
                double rawY1 = Math.Max(traceMin, Math.Min(traceMax, tracesamples[i - 1] + offset));
                double rawY2 = Math.Max(traceMin, Math.Min(traceMax, tracesamples[i] + offset));

                // Maps traceMin to the bottom and traceMax to the top; for example, 50 in
                // -100..100 with a height of 150 gives 0.75 of the span, so y = 37.5.
                double y1 = location.Y + height * (1 - ((rawY1 - traceMin) / rangeSpan)); // Invert Y axis
                double y2 = location.Y + height * (1 - ((rawY2 - traceMin) / rangeSpan));

                drawingContext.DrawLine(pen, new Point(x1, y1), new Point(x2, y2));
            }

        }

        #endregion Graining data collection
    }
}
