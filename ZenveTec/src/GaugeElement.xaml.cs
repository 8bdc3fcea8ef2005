/*
 * Gauge element for the scene canvas that owns a needle child element and a minimum/maximum range,
 * 0 to 100 by default. A change to the range's test value rotates the needle. A change to its
 * bounds, or to the needle's rotation settings, is reported as a change of the element. Change
 * tracking, save validity, error text and minimum size combine the gauge with its needle. The
 * needle is drawn through a dynamic-layer adorner that is rebuilt on layout and on request. Both
 * Initialise overloads run on the UI dispatcher and clear the change flags afterwards, so loading
 * or copying is not counted as an edit.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Xml.Linq;
using ZenveTec.Settings;

namespace ZenveTec
{
    /// <summary>
    /// Interaction logic for GaugeElement.xaml
    /// </summary>
    public partial class GaugeElement : Element, ISupportsAutoTestValue, IUndo, IGaugeElement, ISceneElement
    {
        /// <summary>
        /// Shared by all gauges and passed by reference to the base name generator, which builds
        /// "Gauge_" save names.
        /// </summary>
        internal static int Count;
        private AutoTestValue automaticTestValue;
        private MinMaxTestValue range = new MinMaxTestValue(0, 100);
        private NeedleElement needle;
        /// <summary>
        /// The needle and both event handlers are set up before InitializeComponent, so the rest of
        /// the class can assume the needle is present.
        /// </summary>
        internal GaugeElement(string needleImage = "")
            : base(ElementType.Gauge)
        {
            this.SaveName = GetUniqueSaveName();
            this.needle = new NeedleElement(this, needleImage);
            this.needle.PropertyChanged += this.NeedlePropertyChanged;
            this.range.PropertyChanged += (s, e) =>
            {
                switch (e.PropertyName)
                {
                    case nameof(MinMaxTestValue.TestValue):
                        this.needle.SetRotationAngle(this.range);
                        break;
                    case nameof(MinMaxTestValue.Maximum):
                    case nameof(MinMaxTestValue.Minimum):
                        this.RaiseOnHasChanged(nameof(Range));
                        break;
                }
            };

            this.InitializeComponent();
        }

        public AutoTestValue AutomaticTestValue
        {
            // Created on first read. It wraps this gauge's single range, so automatic tests drive
            // the same test value that rotates the needle.
            get => this.automaticTestValue ??= new AutoTestValue(new List<MinMaxTestValue> { this.range });
        }

        public override string BackgroundImage
        {
            get => base.BackgroundImage;
            set
            {
                // Outside initialisation, a one-shot SizeChanged handler is hooked, so the needle
                // is re-centred once the new image has resized the gauge.
                if (this.IsInitialising == false)
                {
                    this.SizeChanged += this.GaugeElementSizeChanged;
                }

                base.BackgroundImage = value;
                this.HasChanged = true;
            }
        }

        public override string ErrorString
        {
            get
            {
                StringBuilder errorString = new StringBuilder(base.ErrorString);
                if (this.needle.IsOkToSave == false)
                {
                    errorString.AppendLine(ZenveTec.Properties.Resources.NeedleErrors);
                    errorString.AppendLine(this.needle.ErrorString);
                }

                return errorString.ToString();
            }
        }

        public override bool HasChanged
        {
            // The element counts as changed if the gauge, its needle or its range has changed; the
            // setter only affects the base flag.
            get => base.HasChanged || this.needle.HasChanged || this.range.HasChanged;
            protected set => base.HasChanged = value;
        }

        public override bool IsOkToSave
        {
            get => base.IsOkToSave && this.needle.IsOkToSave;
        }

        public override bool IsSelected
        {
            get => base.IsSelected;
            set
            {
                // Any assignment, true or false, deselects the needle. NeedlePropertyChanged
                // relies on this and selects the needle again after it has selected the gauge.
                if (value != base.IsSelected)
                {
                    base.IsSelected = value;
                }

                if (this.needle != null)
                {
                    this.needle.IsSelected = false;
                }
            }
        }

        public NeedleElement Needle
        {
            get => this.needle;
            set => this.needle = value;
        }

        public MinMaxTestValue Range
        {
            get => this.range;
        }

        IParameterProperties IGaugeElement.Parameter => this.Parameter;

        double IGaugeElement.RangeMinimum => this.Range.Minimum;

        double IGaugeElement.RangeMaximum => this.Range.Maximum;

        INeedleElement IGaugeElement.Needle => this.Needle;

        internal override Element ChildElement => this.needle;

        internal override Size MinimumSize
        {
            get
            {
                if (this.needle.IsOkToSave == false)
                {
                    return base.MinimumSize;
                }
                // The needle's far corner sets the minimum size. Example: a needle at (10,20) of
                // size 30x40 gives 40x60.
                return new Size(this.needle.Location.X + this.needle.Size.Width, this.needle.Location.Y + this.needle.Size.Height);
            }
        }

        public void ResetTestValue(bool elementIsSelected)
        {
            if (elementIsSelected)
            { //make sure this is reset before any auto test begins
                this.Range.TestValue = this.range.Minimum;
            }
        }

        /// <summary>
        /// Builds and adds a new needle adorner. The base handler is called only when the needle
        /// exists and an adorner layer is found.
        /// </summary>
        protected override void ElementLayoutUpdated(object sender, EventArgs e)
        {
            if (this.needle != null)
            {
                AdornerLayer aLayer = AdornerLayer.GetAdornerLayer(this);
                if (aLayer != null)
                {
                    this.DynamicLayerAdorner = new DynamicAdorner(this, this.needle, 1, 1);
                    aLayer.Add(this.DynamicLayerAdorner);
                    base.ElementLayoutUpdated(sender, e);
                }
            }
        }

        protected override void ExecuteReturnToOriginalSize(object param)
        {
            base.ExecuteReturnToOriginalSize(param);
            // The needle is restored only when its own command allows it, after the gauge itself.
            if (this.needle != null && this.needle.ReturnToOriginalSize.CanExecute(param))
            {
                this.needle.ReturnToOriginalSize.Execute(param);
            }
        }

        protected override void GetDynamicLayerImage(DrawingContext ctx, Point location)
        {
            // The needle image is placed at the needle's location offset by the given drawing
            // origin.
            ctx.DrawImage(this.Needle.BackgroundImageSource, new Rect(new Point(this.Needle.Location.X + location.X, this.Needle.Location.Y + location.Y), this.Needle.Size));
        }

        protected override string GetInitialState() => "";

        protected internal override void DisposeOfBackgroundImage()
        {
            // The needle's image is released before the gauge's own image.
            this.Needle.DisposeOfBackgroundImage();
            base.DisposeOfBackgroundImage();
        }

        protected internal override string GetUniqueSaveName(List<Element> elements = null) => Element.GetUniqueSaveName("Gauge_", ref Count, elements);

        /// <summary>
        /// If the needle has no image file, the next left mouse-up runs the needle's
        /// SetBackgroundImage command.
        /// </summary>
        protected override void HandleMouseDoubleClick()
        {
            if (File.Exists(this.needle.BackgroundImage) == false)
            {
                this.MouseLeftButtonUp += this.GaugeElement_MouseLeftButtonUp;
            }
        }

        /// <summary>
        /// If the needle's image file exists, the minimum image size is the needle size; otherwise
        /// it is the base value.
        /// </summary>
        protected internal override Size MinimumImageSize => File.Exists(this.Needle.BackgroundImage) == false ? base.MinimumImageSize : this.Needle.Size;

        internal override void AddDynamicLayerAdorner()
        {
            // Any existing adorner is removed first, so only one gauge adorner sits in the layer;
            // the needle's own adorner is then added.
            if (this.DynamicLayerAdorner != null)
            {
                this.RemoveDynamicLayerAdorner();
            }

            AdornerLayer aLayer = AdornerLayer.GetAdornerLayer(this);
            if (aLayer != null)
            {
                this.DynamicLayerAdorner = new DynamicAdorner(this, this.needle, 1, 1);
                aLayer.Add(this.DynamicLayerAdorner);
                this.needle.AddDynamicLayerAdorner();
            }
        }

        internal override void ClearHasChanged()
        {
            base.ClearHasChanged();
            this.range.ClearHasChanged();
            this.needle.ClearHasChanged();
        }

        internal void Initialise(
            Point location,
            bool isTransparent,
            string background,
            XAttribute group,
            Point range,
            Point arc,
            RotationType rotation,
            Point needleLocation,
            Point crossHairLocation,
            int numberOfRotations,
            string needleImage,
            string dataSource,
            List<VciBin> vciBins,
            Size? size = null,
            Size? needleSize = null,
            string obdPid = null)
        {
            // Runs synchronously on the UI thread. IsInitialising is true only around the needle
            // set-up, which makes SetNeedleLocation do nothing during it. The range Point gives
            // the minimum as X and the maximum as Y.
            Application.Current.Dispatcher.Invoke(() =>
            {
                this.LoadDefaultProperties(location, background, isTransparent, dataSource, group, vciBins, size, obdPid);
                this.IsInitialising = true;
                this.needle.Initialise(needleLocation, needleImage, range, arc, rotation, crossHairLocation, numberOfRotations, needleSize);
                this.IsInitialising = false;
                this.range.Minimum = range.X;
                this.range.Maximum = range.Y;
                if (this.DynamicLayerAdorner != null)
                {
                    this.DynamicLayerAdorner.InvalidateVisual();
                }
            });
            this.ClearHasChanged();
        }

        internal void Initialise(Point newLocation, GaugeElement gaugeElement)
        {
            // Copies the other gauge's image, range, needle and rotation settings, but passes no
            // group, an empty data source and no VCI bins. The parameter properties and the width
            // and height are then copied separately on the dispatcher.
            this.Initialise(
                newLocation,
                gaugeElement.IsBackgroundTransparent,
                gaugeElement.BackgroundImage,
                null,
                new Point(gaugeElement.Range.Minimum, gaugeElement.Range.Maximum),
                new Point(gaugeElement.needle.MinimumRotationAngle, gaugeElement.needle.MaximumRotationAngle),
                gaugeElement.needle.Rotation,
                gaugeElement.needle.Location,
                gaugeElement.needle.CrossHair.Location,
                gaugeElement.needle.NumberOfRotations,
                gaugeElement.needle.BackgroundImage,
                "",
                null);
            Application.Current.Dispatcher.Invoke(() =>
            {
                this.LoadParameterProperties("", null, gaugeElement.Parameter);
                this.Width = gaugeElement.Width;
                this.Height = gaugeElement.Height;
            });
            this.ClearHasChanged();
        }

        internal override void RemoveDynamicLayerAdorner()
        {
            if (this.DynamicLayerAdorner != null)
            {
                // The needle's adorner is removed first. The field is nulled only when the adorner
                // layer is found.
                this.needle.RemoveDynamicLayerAdorner();
                AdornerLayer aLayer = AdornerLayer.GetAdornerLayer(this);
                if (aLayer != null)
                {
                    aLayer.Remove(this.DynamicLayerAdorner);
                    this.DynamicLayerAdorner.RemoveChild();
                    this.DynamicLayerAdorner = null;
                }
            }
        }

        internal void SetNeedleLocation()
        {
            if (!this.IsInitialising)
            {
                // Centres the needle's rotation point on the gauge, with the half-size cut to a
                // whole number. Example: a 200x100 gauge and rotation point (15,5) give (85,45).
                this.SetNeedleLocation(new Point((int)(this.Size.Width / 2) - this.needle.RotationPoint.X,
                    (int)(this.Size.Height / 2) - this.needle.RotationPoint.Y));
            }
        }

        internal void SetNeedleLocation(Point newLocation)
        {
            // Only the right and bottom edges are clamped. Example: gauge width 200, needle width
            // 50 and X of 180 become X of 150.
            if (newLocation.X + this.needle.Size.Width > this.Size.Width)
            {
                newLocation.X = this.Size.Width - this.needle.Size.Width;
            }
            if (newLocation.Y + this.needle.Size.Height > this.Size.Height)
            {
                newLocation.Y = this.Size.Height - this.needle.Size.Height;
            }

            this.needle.SetLocation(newLocation);
            if (this.DynamicLayerAdorner != null)
            {
                this.DynamicLayerAdorner.InvalidateVisual();
            }
        }

        private void GaugeElement_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Unhooks itself, so the command runs once for each arming by HandleMouseDoubleClick.
            this.MouseLeftButtonUp -= this.GaugeElement_MouseLeftButtonUp;
            this.needle.SetBackgroundImage.Execute(null);
            e.Handled = true;
        }

        private void GaugeElementSizeChanged(object sender, SizeChangedEventArgs e)
        {
            // One-shot: re-centres the needle after the first size change that follows setting a
            // background image.
            this.SizeChanged -= this.GaugeElementSizeChanged;
            this.SetNeedleLocation();
        }

        private void NeedlePropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case nameof(this.IsSelected):
                    // Selecting the needle makes the gauge the canvas's selected element. That
                    // deselects the needle, so it is selected again here.
                    if (this.needle.IsSelected && this.IsSelected == false)
                    {
                        SceneCanvas sc = (SceneCanvas)Application.Current.Resources["SceneCanvas"];
                        sc.SelectedElement = this;
                        this.needle.IsSelected = true;
                    }

                    break;
                case nameof(this.BackgroundImage):
                    // A new needle image puts the rotation point at the image centre, cut to whole
                    // pixels, and re-centres the needle.
                    if (File.Exists(this.needle.BackgroundImage))
                    {
                        Helper.GetImageSize(this.needle.BackgroundImage, out double width, out double height);
                        this.needle.RotationPoint = new Point((int)width / 2, (int)height / 2);
                        this.SetNeedleLocation();
                    }

                    break;
                case nameof(this.needle.NumberOfRotations):
                case nameof(this.needle.MinimumRotationAngle):
                case nameof(this.needle.MaximumRotationAngle):
                    // Changes to rotation count or angles are reported as a change of
                    // Rotation.
                    this.RaiseOnHasChanged(nameof(this.needle.Rotation));
                    break;
            }
        }
    }
}
