namespace ZenveTec
{
    using Racelogic.Core;
    using Racelogic.Utilities;
    using Settings;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using System.Windows.Threading;
    using System.Xml.Linq;

    /// <summary>
    /// Interaction logic for ColourBlockElement.xaml
    /// </summary>
    public partial class ColourBlockElement : ISupportsAutoTestValue, IUndo, IColourBlockElement
    {
        /// <summary>The number of colour bars in the scene</summary>
        internal static int Count = 0;
        /// <summary>
        /// Defaults applied to each new colour block.
        /// </summary>
        internal static bool DefaultAutoCalcStopValues = true;
        internal static Color DefaultEndColour = Colors.Red;
        internal static Size DefaultSize;
        internal static Color DefaultStartColour = Colors.Blue;
        internal static Color DefaultStop1Colour = Colors.Lime;
        internal static Color DefaultStop2Colour = Colors.Yellow;

        internal static bool DefaultTransparent = true;
        internal static readonly double DefaultMaximum = 100;
        internal static readonly double DefaultMinimum = 0;

        internal static readonly double DefaultStop1Percent = 40;
        internal static readonly double DefaultStop2Percent = 70;

        private AutoTestValue automaticTestValue;
        private bool autoCalculateStopValues = DefaultAutoCalcStopValues;

        private MinMaxTestValue range = new MinMaxTestValue(DefaultMinimum, DefaultMaximum);

        private Color endColour = DefaultEndColour;
        private Color startColour = DefaultStartColour;
        private Color stop1Colour = DefaultStop1Colour;
        private Color stop2Colour = DefaultStop2Colour;
        private double stop1Value = DefaultStop1Percent;
        private double stop2Value = DefaultStop2Percent;

        /// <summary> Initializes static members of the <see cref="ColourBlockElement"/> class.</summary>
        static ColourBlockElement()
        {
            // The base size comes from the PAL or the 720 resource depending on the video format,
            // so this static constructor needs Application resources already loaded.
            double mainSize = ((GeneralSettings)Application.Current.Resources["GeneralSettings"]).Video.Format == VideoFormatType.Hd1920x1080 ? (double)Application.Current.Resources["NewElementSize"] : (double)Application.Current.Resources["NewElementSize720"];
            // Default is a tall block, e.g. a base of 360 gives 60 wide by 120 high.
            DefaultSize = new Size(Convert.ToInt32(mainSize / 6), Convert.ToInt32(mainSize / 3));
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ColourBlockElement"/> class.
        /// </summary>
        internal ColourBlockElement()
            : base(ElementType.ColourBlock)
        {
            this.SaveName = this.GetUniqueSaveName();
            this.IsBackgroundTransparent = DefaultTransparent;

            this.Width = DefaultSize.Width;
            this.Height = DefaultSize.Height;

            // A test value change only repaints; any other range change recalculates stops when
            // auto calculation is on.
            this.Range.PropertyChanged += delegate(object s, PropertyChangedEventArgs e)
                {
                    if (string.Equals(e.PropertyName, "TestValue"))
                    {
                        this.InvalidateVisual();
                    }
                    else
                    {
                        if (this.autoCalculateStopValues)
                        {
                            this.CalculateStopValues();
                        }
                    }
                };

            this.InitializeComponent();
        }

        /// <summary>Gets or sets a value indicating whether automatically calculate stop values.</summary>
        public bool AutoCalculateStopValues
        {
            get => this.autoCalculateStopValues;

            set
            {
                this.autoCalculateStopValues = value;
                this.RaisePropertyChanged("AutoCalculateStopValues");

                // Turning auto calculation on immediately overwrites any manual stop values.
                if (value)
                {
                    this.CalculateStopValues();
                }
            }
        }

        /// <summary>
        /// Created on first access and bound to this block's range, stepping across it.
        /// </summary>
        public AutoTestValue AutomaticTestValue => this.automaticTestValue ?? (this.automaticTestValue = new AutoTestValue(new List<MinMaxTestValue> { this.range }, 0, false, 100));

        /// <summary>Gets or sets the end colour.</summary>
        public Color EndColour
        {
            get => this.endColour;

            set
            {
                this.endColour = value;
                this.RaisePropertyChanged("EndColour");
                this.InvalidateVisual();

                this.RaiseOnHasChanged("EndColour");
            }
        }

        /// <summary>Gets the gradient brush.</summary>
        public LinearGradientBrush GradientBrush { get; private set; }

        /// <summary>Gets or sets the start colour.</summary>
        public Color StartColour
        {
            get => this.startColour;

            set { this.SetColour(ref this.startColour, value, "StartColour"); }
        }

        /// <summary>Gets or sets the stop 1 colour.</summary>
        public Color Stop1Colour
        {
            get => this.stop1Colour;

            set { this.SetColour(ref this.stop1Colour, value, "Stop1Colour"); }
        }

        /// <summary>Gets or sets the stop 2 colour.</summary>
        public Color Stop2Colour
        {
            get => this.stop2Colour;

            set { this.SetColour(ref this.stop2Colour, value, "Stop2Colour"); }
        }

        /// <summary>Gets or sets the stop 1 value.</summary>
        public double Stop1Value
        {
            get => this.stop1Value;

            // Unlike colour changes, stop values do not raise the has-changed event themselves.
            set { this.SetValue(ref this.stop1Value, value, "Stop1Value"); }
        }

        /// <summary>Initialises this Colour Block by copying a current one and placing it at a new location.</summary>
        /// <param name="newLocation">The location the new Colourblock will be placed</param>
        /// <param name="colourBlockElement">The Colourblock to copy</param>
        internal void Initialise(Point newLocation, ColourBlockElement colourBlockElement)
        {
            // Copies values from the source block; the group and data source are left empty here
            // and the parameter copy below supplies the base element settings.
            this.Initialise(newLocation, colourBlockElement.IsBackgroundTransparent, colourBlockElement.BackgroundImage, null, colourBlockElement.Range, colourBlockElement.Stop1Value, colourBlockElement.Stop2Value, colourBlockElement.StartColour, colourBlockElement.Stop1Colour, colourBlockElement.Stop2Colour, colourBlockElement.EndColour, colourBlockElement.AutoCalculateStopValues, string.Empty, null, null);
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                // Copy the base Element Properties (such as location, background image, can packet, colour)
                this.LoadParameterProperties(string.Empty, null, colourBlockElement.Parameter);

                this.Width = colourBlockElement.Width;
                this.Height = colourBlockElement.Height;
            }));

            // A fresh copy starts with no unsaved changes.
            this.ClearHasChanged();
        }

        /// <summary>Initialises the colour bar.</summary>
        /// <param name="location">The location</param>
        /// <param name="isTransparent">Whether the background is transparent</param>
        /// <param name="backgroundImage">The background image</param>
        /// <param name="group">The group</param>
        /// <param name="range">The YValueMaximum value</param>
        /// <param name="stop1Value">The stop 1 value</param>
        /// <param name="stop2Value">The stop 2 value</param>
        /// <param name="startColour">The start colour</param>
        /// <param name="stop1Colour">The stop 1 colour</param>
        /// <param name="stop2Colour">The stop 2 colour</param>
        /// <param name="endColour">The end colour</param>
        internal void Initialise(Point location, bool isTransparent, string backgroundImage, XAttribute group, MinMax range, double stop1Value, double stop2Value, Color startColour, Color stop1Colour, Color stop2Colour, Color endColour, bool autoCalcStopValues, string dataSource, List<VciBin> vciBins, Size? size, string obdPid = null)
        {
            Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    this.LoadDefaultProperties(location, backgroundImage, isTransparent, dataSource, group, vciBins, size, obdPid);

                    // Fields are assigned directly so the range and stop values do not trigger
                    // automatic stop recalculation while loading.
                    this.range.Minimum = range.Minimum;
                    this.range.Maximum = range.Maximum;
                    this.stop1Value = stop1Value;
                    this.stop2Value = stop2Value;
                    this.StartColour = startColour;
                    this.Stop1Colour = stop1Colour;
                    this.Stop2Colour = stop2Colour;
                    this.EndColour = endColour;
                    // Set last and through the field, so loaded stop values are not replaced by
                    // calculated ones.
                    this.autoCalculateStopValues = autoCalcStopValues;

                    this.InvalidateVisual();
                }));
        }

        /// <summary>Gets or sets the stop 2 value.</summary>
        public double Stop2Value
        {
            get => this.stop2Value;

            set { this.SetValue(ref this.stop2Value, value, "Stop2Value"); }
        }

        /// <summary>Gets or sets a value indicating whether the YValueMaximum has changed</summary>
        public override bool HasChanged
        {
            // Also reports changes held in the range, which tracks its own state.
            get => base.HasChanged || this.range.HasChanged;

            protected set { base.HasChanged = value; }
        }

        /// <summary>Gets the YValueMaximum/TestValue.</summary>
        public MinMaxTestValue Range => this.range;

        protected override bool CanSelectBackgroundImage => false;

        /// <summary> Gets a value indicating whether the Colour Block is ok to save </summary>
        /// <returns>True if the Colour Block passes all the tests to be saved, otherwise false</returns>
        public override bool IsOkToSave => true;

        IParameterProperties IColourBlockElement.Parameter => this.Parameter;

        double IColourBlockElement.RangeMinimum => this.Range.Minimum;

        double IColourBlockElement.RangeMaximum => this.Range.Maximum;

        /// <summary>Resets the YValueMaximum.</summary>
        /// <param name="elementIsSelected">Checks whether the element is selected.</param>
        public void ResetTestValue(bool elementIsSelected)
        {
            if (elementIsSelected)
            {
                // Only a selected block is reset, to the range minimum, which shows the start
                // colour.
                this.Range.TestValue = this.range.Minimum;
            }
        }

        /// <summary>Gets the dynamic layer image for the colour bar.</summary>
        /// <param name="ctx">The drawing context</param>
        /// <param name="location">The location</param>
        protected override void GetDynamicLayerImage(DrawingContext ctx, Point location)
        {
            this.RenderColourBar(ctx, location);
        }

        /// <summary>Gets a unique name for this Colour Block element type.</summary>
        /// <param name="elements">List of elements in the scene to see if the Colour Block name currently exists</param>
        /// <returns>A unique name for this Colour Block element type</returns>
        protected internal override string GetUniqueSaveName(List<Element> elements = null)
        {
            return GetUniqueSaveName("HeatBlock_", ref Count, elements);
        }

        /// <summary>Renders a colour bar.</summary>
        /// <param name="drawingContext">The rendering context</param>
        protected override void OnRender(DrawingContext drawingContext)
        {
            this.RenderColourBar(drawingContext);
            // The brush is rebuilt after each render so bindings to GradientBrush follow colour
            // and stop changes.
            this.CreateGradientBrush();
        }

        internal override void ClearHasChanged()
        {
            base.ClearHasChanged();
            this.Range.ClearHasChanged();
        }

        /// <summary>Calculates all stop values and invalidates the visual.</summary>
        private void CalculateStopValues()
        {
            // One percent of the range, e.g. 0..200 gives 2, placing stops at 80 and 160.
            double onePercent = (this.range.Maximum - this.range.Minimum) / 100;
            this.Stop1Value = (onePercent * DefaultStop1Percent) + this.range.Minimum;
            this.Stop2Value = (onePercent * DefaultStop2Percent) + this.range.Minimum;
            this.InvalidateVisual();

            // Stop value setters do not raise the has-changed event, so it is raised here once for
            // both.
            this.RaiseOnHasChanged("StopValues");
        }

        /// <summary>Creates a gradient brush.</summary>
        private void CreateGradientBrush()
        {
            // A zero-width range makes the middle offsets divide by zero.
            double rangeDifference = this.Range.Maximum - this.Range.Minimum;
            // Offsets are stop positions scaled to 0..1, e.g. stop 40 in 0..100 gives 0.4.
            GradientStopCollection gradientStopCollection = new GradientStopCollection { new GradientStop(this.startColour, 0), new GradientStop(this.stop1Colour, (this.stop1Value - this.Range.Minimum) / rangeDifference), new GradientStop(this.stop2Colour, (this.stop2Value - this.Range.Minimum) / rangeDifference), new GradientStop(this.endColour, 1) };
            this.GradientBrush = new LinearGradientBrush(gradientStopCollection);

            this.RaisePropertyChanged("GradientBrush");
        }

        /// <summary>Renders a colour bar.</summary>
        /// <param name="drawingContext">The drawing context</param>
        /// <param name="location">The location</param>
        private void RenderColourBar(DrawingContext drawingContext, Point location = new Point())
        {
            #region Set colour Varibles

            var start = this.startColour;
            var end = this.endColour;
            var stop1 = this.range.Minimum;
            var stop2 = this.range.Minimum;

            // Picks the two colours and the two values bounding the test value; at or below the
            // minimum the block is a solid start colour.
            if (this.range.TestValue <= this.range.Minimum)
            {
                end = this.startColour;
            }
            else if (this.range.TestValue <= this.stop1Value)
            {
                end = this.stop1Colour;
                stop2 = this.stop1Value;
            }
            else if (this.range.TestValue <= this.stop2Value)
            {
                start = this.stop1Colour;
                end = this.stop2Colour;
                stop1 = this.stop1Value;
                stop2 = this.stop2Value;
            }
            else if (this.range.TestValue < this.range.Maximum)
            {
                start = this.stop2Colour;
                end = this.endColour;
                stop1 = this.stop2Value;
                stop2 = this.range.Maximum;
            }
            else
            {
                // At or above the maximum the block is a solid end colour.
                start = this.endColour;
                end = this.endColour;
                stop1 = this.range.Maximum;
                stop2 = this.range.Maximum;
            }
            #endregion

            #region RenderSolidColourBar
            // Each channel is interpolated linearly between the bracketing colours in scRGB, e.g.
            // halfway between stops gives the channel midpoint.
            var brush = new SolidColorBrush(new Color
            {
                ScA = (float)Maths.FindExactValue(stop2, stop1, this.range.TestValue, end.ScA, start.ScA),
                ScR = (float)Maths.FindExactValue(stop2, stop1, this.range.TestValue, end.ScR, start.ScR),
                ScG = (float)Maths.FindExactValue(stop2, stop1, this.range.TestValue, end.ScG, start.ScG),
                ScB = (float)Maths.FindExactValue(stop2, stop1, this.range.TestValue, end.ScB, start.ScB),
            });

            // A zero-width pen adds no outline beyond the filled rectangle.
            Pen colourPen = new Pen(brush, 0);

            drawingContext.DrawRectangle(brush, colourPen, new Rect(location.X, location.Y, this.ActualWidth, this.ActualHeight));
            brush = null;
            #endregion
        }

        /// <summary>Sets the colour.</summary>
        /// <param name="property">The property</param>
        /// <param name="value">The value</param>
        /// <param name="propertyName">The name of the property</param>
        private void SetColour(ref Color property, Color value, string propertyName)
        {
            // Every colour change raises the has-changed event, even if the value is the same.
            property = value;
            this.RaisePropertyChanged(propertyName);

            this.InvalidateVisual();

            this.RaiseOnHasChanged(propertyName);
        }

        /// <summary>Sets the value.</summary>
        /// <param name="property">The property</param>
        /// <param name="value">The value</param>
        /// <param name="propertyName">The name of the property</param>
        private void SetValue(ref double property, double value, string propertyName)
        {
            property = value;
            this.RaisePropertyChanged(propertyName);
            this.InvalidateVisual();
        }
    }
}
