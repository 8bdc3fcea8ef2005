/*
 * Places a marker inside the element's bounds according to two axis test values, and keeps the
 * element's change state in step with its axes and marker. The constructor builds an X and a Y
 * GBallAxis and wires handlers to each axis, its range and its parameter. Direction or range
 * changes call SetMarkerLocation and raise HasChanged notifications, while test-value changes only
 * move the marker. Initialise runs on the dispatcher: it loads the marker first, then the element
 * defaults, then both axes, and finally clears every change flag. The adorner methods attach a
 * DynamicAdorner holding the marker, and GetDynamicLayerImage draws that marker offset into the
 * layer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using ZenveTec.Settings;
using ZenveTec.Properties;
using System.Windows.Controls;
using Racelogic.Core;
using Racelogic.Utilities;
using System.Xml.Linq;

namespace ZenveTec
{
    /// <summary>
    /// Interaction logic for GBallElement.xaml
    /// </summary>
    public partial class GBallElement : Element, ISupportsAutoTestValue, IUndo, IGBallElement
    {
        #region Fields

        /// <summary>
        /// Shared by every instance and passed by ref, with the "GBall_" prefix, to the base
        /// GetUniqueSaveName, which builds the save names from it.
        /// </summary>
        internal static int Count;
        private AutoTestValue automaticTestValue;
        /// <summary>
        /// Flipped on every CustomAutoUpdateTestValue call, so successive automatic ticks alternate
        /// between the X and Y axis; starting true makes X move first.
        /// </summary>
        private bool UpdateXAxisTestValue = true;

        private MarkerElement positionIndicator;
        private GBallAxis xAxis;
        private GBallAxis yAxis;

        #endregion

        /// <summary>
        /// Order matters here: the axes and their handlers exist before the marker is created, so
        /// SetMarkerLocation guards against a null positionIndicator for any notification raised in
        /// between.
        /// </summary>
        internal GBallElement(string positionMarkerImage)
            : base(ElementType.GBall)
        {
            //Initialise the save name
            SaveName = GetUniqueSaveName(null);

            // X defaults to GNSS lateral acceleration over -2 to 2, and only horizontal fill
            // directions are offered.
            xAxis = new GBallAxis(Properties.Resources.XAxis, ParameterSourceType.Gnss, GpsParameterSourceType.LateralAcceleration, -2, 2, new List<FillDirectionType>() { FillDirectionType.LeftToRight, FillDirectionType.RightToLeft });
            xAxis.PropertyChanged += (s, e) =>
            {
                // Changing the direction mirrors the horizontal mapping, so the marker must be
                // placed again as well as the change being flagged.
                if (string.Equals(e.PropertyName, nameof(GBallAxis.IncreaseDirection)))
                {
                    RaiseOnHasChanged("X-Axis." + nameof(GBallAxis.IncreaseDirection));
                    SetMarkerLocation();
                }
            };
            // This is set before the Range handler below is attached, so the initial zero neither
            // moves the marker nor flags a change.
            xAxis.Range.TestValue = 0.0;
            xAxis.Range.PropertyChanged += (s, e) =>
            {
                SetMarkerLocation();
                // Test values only animate the marker and are not layout edits, so every other
                // range property, such as minimum or maximum, is what flags the element as
                // changed.
                if (!string.Equals(e.PropertyName, nameof(MinMaxTestValue.TestValue)))
                {
                    RaiseOnHasChanged("X-Axis.Range");
                }
            };
            xAxis.Parameter.PropertyChanged += (s, e) =>
            {
                // Only a change of the chosen parameter itself is reported; other notifications
                // from the parameter object are ignored here.
                if (string.Equals(e.PropertyName, nameof(xAxis.Parameter.Parameter)))
                {
                    RaiseOnHasChanged("X-Axis." + nameof(xAxis.Parameter));
                }
            };
            // Mirror of the X setup, using longitudinal acceleration and only vertical fill
            // directions.
            yAxis = new GBallAxis(Properties.Resources.YAxis, ParameterSourceType.Gnss, GpsParameterSourceType.LongitudinalAcceleration, -2, 2, new List<FillDirectionType>() { FillDirectionType.BottomToTop, FillDirectionType.TopToBottom });
            yAxis.PropertyChanged += (s, e) =>
            {
                if (string.Equals(e.PropertyName, nameof(GBallAxis.IncreaseDirection)))
                {
                    RaiseOnHasChanged("Y-Axis." + nameof(GBallAxis.IncreaseDirection));
                    SetMarkerLocation();
                }
            };
            yAxis.Range.TestValue = 0.0;
            yAxis.Range.PropertyChanged += (s, e) =>
            {
                SetMarkerLocation();
                if (!string.Equals(e.PropertyName, nameof(MinMaxTestValue.TestValue)))
                {
                    RaiseOnHasChanged("Y-Axis.Range");
                }
            };
            yAxis.Parameter.PropertyChanged += (s, e) =>
            {
                if (string.Equals(e.PropertyName, nameof(yAxis.Parameter.Parameter)))
                {
                    RaiseOnHasChanged("Y-Axis." + nameof(yAxis.Parameter));
                }
            };
            // This sets the element's own inherited Parameter, which is separate from the
            // parameters held by the two axes.
            Parameter.Parameter = GpsParameterSourceType.LateralAcceleration;

            //Set up the marker
            positionIndicator = new MarkerElement(this, positionMarkerImage);
            positionIndicator.PropertyChanged += (s, e) =>
            {
                switch (e.PropertyName)
                {
                    case nameof(Size):
                        SetMarkerLocation();
                        break;
                    // Clicking the marker selects this element through the scene canvas, but this
                    // element's IsSelected setter always deselects the marker, so the marker is
                    // selected again afterwards.
                    case nameof(IsSelected):
                        if (positionIndicator.IsSelected && !IsSelected)
                        {
                            ((SceneCanvas)Application.Current.Resources["SceneCanvas"]).SelectedElement = this;
                            positionIndicator.IsSelected = true;
                        }
                        break;
                    case nameof(MarkerElement.Colour):
                        RaiseOnHasChanged(nameof(PositionIndicator) + "." + nameof(MarkerElement.Colour));
                        break;
                }
            };

            // A new element size changes the pixel span both axes map onto, so the marker is
            // placed again.
            SizeChanged += (s, e) =>
            {
                SetMarkerLocation();
            };

            InitializeComponent();
        }

        #region Properties

        /// <summary>
        /// Gets/sets the Auto Test Value object
        /// </summary>
        public AutoTestValue AutomaticTestValue
        {
            get
            {
                if (automaticTestValue == null)
                {
                    // Created on first access and reused afterwards, with
                    // CustomAutoUpdateTestValue as the callback it drives.
                    automaticTestValue = new AutoTestValue(CustomAutoUpdateTestValue, 100);
                }
                return automaticTestValue;
            }
        }

        /// <summary>
        /// Reset the automatic test value
        /// </summary>
        public void ResetTestValue(bool elementIsSelected)
        {
            // When the element is not selected, the current test values are left untouched.
            if (elementIsSelected)
            {
                XAxis.Range.TestValue = 0;
                YAxis.Range.TestValue = 0;
            }
        }

        internal override Element ChildElement
        {
            get { return positionIndicator; }
        }

        public override bool HasChanged
        {
            get
            {
                // The element counts as changed if the base, either axis or the marker has
                // changed; ClearHasChanged resets all four.
                return base.HasChanged || xAxis.HasChanged || yAxis.HasChanged || positionIndicator.HasChanged;
            }
            protected set
            {
                base.HasChanged = value;
            }
        }

        public override bool IsOkToSave
        {
            get
            {
                // Saving also requires the marker to be in a savable state.
                return base.IsOkToSave && positionIndicator.IsOkToSave;
            }
        }

        public override bool IsSelected
        {
            get
            {
                return base.IsSelected;
            }
            set
            {
                // The base setter runs only on an actual change, but the marker is deselected
                // whichever value is set, including false to false.
                if (value != IsSelected)
                {
                    base.IsSelected = value;
                }

                if (positionIndicator != null)
                {
                    positionIndicator.IsSelected = false;
                }
            }
        }

        /// <summary>
        /// Gets/sets the position indicator.
        /// </summary>
        public MarkerElement PositionIndicator { get { return positionIndicator; } }

        public GBallAxis XAxis
        {
            get { return xAxis; }
            // Replacing the axis raises PropertyChanged; the constructor's handlers stay on the
            // axis objects they were attached to.
            set { xAxis = value; RaisePropertyChanged("XAxis"); }
        }

        public GBallAxis YAxis
        {
            get { return yAxis; }
            set { yAxis = value; RaisePropertyChanged("YAxis"); }
        }

        /// <summary>
        /// Exposes the same axis and marker objects through their interface types.
        /// </summary>
        IGBallAxis IGBallElement.XAxis => xAxis;
        IGBallAxis IGBallElement.YAxis => yAxis;
        IGBallMarker IGBallElement.PositionIndicator => positionIndicator;
        #endregion

        #region Methods
        protected override void ExecuteReturnToOriginalSize(object param)
        {
            base.ExecuteReturnToOriginalSize(param);
            // The marker first returns to its own original size, and is then shrunk further if it
            // would crowd the element.
            if (positionIndicator.ReturnToOriginalSize.CanExecute(param))
            {
                positionIndicator.ReturnToOriginalSize.Execute(param);
            }
            // If the marker comes within 10 px of the element's original size in either dimension,
            // it is made square to fit; for example, with an element of 100x80 and a marker of
            // 95x60, w becomes 90 and h stays 60, giving a 60x60 marker.
            if (positionIndicator.OriginalSize.Value.Width > OriginalSize.Value.Width - 10 || positionIndicator.OriginalSize.Value.Height > OriginalSize.Value.Height - 10)
            {
                //Window is smaller than the image size, resize.
                var w = positionIndicator.OriginalSize.Value.Width;
                var h = positionIndicator.OriginalSize.Value.Height;
                if (w > OriginalSize.Value.Width - 10)
                {
                    w = OriginalSize.Value.Width - 10;
                }
                if (h > OriginalSize.Value.Height - 10)
                {
                    h = OriginalSize.Value.Height - 10;
                }
                // The smaller side is used for both dimensions so the marker stays square inside
                // the margin.
                w = Math.Min(w, h);
                positionIndicator.Size = new Size(w, w); //Set the original size to user choice
            }
        }

        protected override void GetDynamicLayerImage(DrawingContext ctx, Point location)
        {
            // The marker's Location is relative to this element, so adding location moves it into
            // the layer's coordinates before drawing at the marker's size.
            if (positionIndicator.UserImage) //uses the selected Image
            {
                ctx.DrawImage(PositionIndicator.BackgroundImageSource, new Rect(new Point(PositionIndicator.Location.X + location.X, PositionIndicator.Location.Y + location.Y), PositionIndicator.Size));
            }
            else //default image, draws a ball
            {
                // The default ball is the marker's own dot, shifted by the layer location.
                PositionIndicator.DrawDot(ctx, new Point(PositionIndicator.Location.X + location.X, PositionIndicator.Location.Y + location.Y));
            }
        }

        protected internal override void DisposeOfBackgroundImage()
        {
            // The marker's image is released before the element's own image.
            PositionIndicator.DisposeOfBackgroundImage();
            base.DisposeOfBackgroundImage();
        }

        protected override void ElementLayoutUpdated(object sender, EventArgs e)
        {
            if (positionIndicator != null)
            {
                // The adorner layer is null until the element is in a visual tree; in that case
                // nothing is added and the base handler is not called.
                var adLayer = AdornerLayer.GetAdornerLayer(this);
                if (adLayer != null)
                {
                    DynamicLayerAdorner = new DynamicAdorner(this, positionIndicator);
                    adLayer.Add(DynamicLayerAdorner);
                    SetMarkerLocation();

                    base.ElementLayoutUpdated(sender, e);
                }
            }
        }

        protected internal override string GetUniqueSaveName(List<Element> elements = null)
        {
            // The constructor calls this with null, giving each new element a "GBall_" name built
            // from the shared Count.
            return GetUniqueSaveName("GBall_", ref Count, elements);
        }

        internal override void AddDynamicLayerAdorner()
        {
            // An existing adorner is removed first so the element holds only one adorner.
            if (DynamicLayerAdorner != null)
            {
                RemoveDynamicLayerAdorner();
            }

            var adLayer = AdornerLayer.GetAdornerLayer(this);
            if (adLayer != null)
            {
                DynamicLayerAdorner = new DynamicAdorner(this, positionIndicator);
                adLayer.Add(DynamicLayerAdorner);
                SetMarkerLocation();
            }
        }

        internal override void ClearHasChanged()
        {
            base.ClearHasChanged();
            // Axes and marker must be cleared too, or HasChanged would still report true through
            // them.
            xAxis.ClearHasChanged();
            yAxis.ClearHasChanged();
            positionIndicator.ClearHasChanged();
        }

        internal override void GetAvailableParameterSources()
        {
            XAxis.Parameter.GetAvailableParameterSources();
            YAxis.Parameter.GetAvailableParameterSources();
        }

        internal void Initialise(Point location, bool isTransparent, string background, XAttribute group, string markerImage, Color? markerColour, string xSource, Point xRange, FillDirectionType xDirection, string ySource, Point yRange, FillDirectionType yDirection, List<VciBin> vciBins, Size? size = null, Size? positionIndicatorSize = null, string xObdPid = null, string yObdPid = null)
        {
            // Invoke is synchronous, so every property below is set on the UI thread before
            // ClearHasChanged runs.
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                PositionIndicator.Initialise(markerImage, markerColour, out _, positionIndicatorSize);

                // When both coordinates are NaN, the element is placed at half the marker's
                // original size plus one, rounded up; for example, a 20x15 marker gives
                // (ceil(10.5), ceil(8)) = (11, 8).
                if (double.IsNaN(location.X) && double.IsNaN(location.Y))
                {
                    if (PositionIndicator.OriginalSize.HasValue)
                    {
                        location = new Point(Math.Ceiling((PositionIndicator.OriginalSize.Value.Width + 1) / 2), Math.Ceiling((positionIndicator.OriginalSize.Value.Height + 1) / 2));
                    }
                }
                // Element defaults load before the axes, so the axes are set up last.
                LoadDefaultProperties(location, background, isTransparent, null, group, vciBins, size);

                InitialiseAxis(XAxis, xSource, xRange, xDirection, vciBins, xObdPid);
                InitialiseAxis(YAxis, ySource, yRange, yDirection, vciBins, yObdPid);
            }));
            // A freshly loaded element starts with no pending changes.
            ClearHasChanged();
        }

        internal void Initialise(Point newLocation, GBallElement gBallElement)
        {
            // Copies ranges, directions, background and marker settings, passing empty sources and
            // null group and VCI bins; parameters and size are then copied separately below.
            Initialise(newLocation, gBallElement.IsBackgroundTransparent, gBallElement.BackgroundImage, null, gBallElement.PositionIndicator.BackgroundImage, gBallElement.PositionIndicator.Colour, "", new Point(gBallElement.XAxis.Range.Minimum, gBallElement.XAxis.Range.Maximum), gBallElement.XAxis.IncreaseDirection, "", new Point(gBallElement.YAxis.Range.Minimum, gBallElement.YAxis.Range.Maximum), gBallElement.YAxis.IncreaseDirection, null);
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                // Axis parameters are copied directly from the source element rather than loaded
                // from a source string.
                XAxis.LoadParameterProperties(gBallElement.XAxis.Parameter);
                YAxis.LoadParameterProperties(gBallElement.YAxis.Parameter);
                Width = gBallElement.Width;
                Height = gBallElement.Height;
            }));
            ClearHasChanged();
        }

        internal override void RemoveDynamicLayerAdorner()
        {
            if (DynamicLayerAdorner != null)
            {
                // If no adorner layer is found, the adorner reference is kept and nothing is
                // removed.
                AdornerLayer adLayer = AdornerLayer.GetAdornerLayer(this);
                if (adLayer != null)
                {
                    adLayer.Remove(DynamicLayerAdorner);
                    DynamicLayerAdorner.RemoveChild();
                    DynamicLayerAdorner = null;
                }
            }
        }
        private void CustomAutoUpdateTestValue()
        {
            if (UpdateXAxisTestValue)
            {
                // Each call advances only one axis, so both axes move on alternate ticks.
                XAxis.Range.UpdateTestValue(true, 60);
            }
            else
            {
                YAxis.Range.UpdateTestValue(true, 60);
            }
            UpdateXAxisTestValue = !UpdateXAxisTestValue;
        }

        private void InitialiseAxis(GBallAxis axis, string source, Point range, FillDirectionType fillDirection, List<VciBin> vciBins, string obdPid = null)
        {
            // Direction and range are applied before the parameter is loaded, because the Y flip
            // below depends on the loaded parameter.
            axis.IncreaseDirection = fillDirection;
            axis.Range.Minimum = range.X;
            axis.Range.Maximum = range.Y;
            ParameterProperties newParameter = VVBHD.LoadDataSource(source, ElementType, vciBins, obdPid);
            // A null result leaves the axis's existing parameter settings in place.
            if (newParameter != null)
            {
                axis.Parameter.ParameterSource = newParameter.ParameterSource;
                axis.Parameter.Parameter = newParameter.Parameter;
                axis.Parameter.AccelerationUnits = newParameter.AccelerationUnits;
                axis.Parameter.DistanceUnits = newParameter.DistanceUnits;
                axis.Parameter.SpeedUnits = newParameter.SpeedUnits;
            }

            ///If its the Y axis we've based on X values so we need to make the Y Axis +ve going from bottom to up rather than +ve going from top to bottom.
            if (axis == yAxis)
            {
                // The Y range is negated and swapped unless Y is GNSS longitudinal acceleration;
                // for example, (-1, 3) becomes (-3, 1). The minimum is held in minValue so it is
                // not lost before it is used.
                if (axis.Parameter.ParameterSource != ParameterSourceType.Gnss || (GpsParameterSourceType)axis.Parameter.Parameter != GpsParameterSourceType.LongitudinalAcceleration)
                {
                    var minValue = axis.Range.Minimum;
                    axis.Range.Minimum = -axis.Range.Maximum;
                    axis.Range.Maximum = -minValue;
                }
            }
        }

        private void SetMarkerLocation()
        {
            if (positionIndicator != null)
            {
                // The range, test value and a 0 to Width or Height span go to FindExactValue to
                // get the raw pixel coordinates before the direction adjustments below.
                double x = Maths.FindExactValue(xAxis.Range.Minimum, xAxis.Range.Maximum, xAxis.Range.TestValue, 0, Size.Width);
                double y = Maths.FindExactValue(yAxis.Range.Minimum, yAxis.Range.Maximum, yAxis.Range.TestValue, 0, Size.Height);

                // Each coordinate is reduced by half the marker size to centre the marker, and for
                // RightToLeft or TopToBottom it is mirrored from the far edge; for example, with
                // width 200, a 20 px marker and x = 150, LeftToRight gives 140 and RightToLeft
                // gives 200 - (150 + 10) = 40.
                if (xAxis.IncreaseDirection == FillDirectionType.LeftToRight)
                {
                    if (yAxis.IncreaseDirection == FillDirectionType.BottomToTop)
                    {
                        positionIndicator.SetLocation(new Point(x - positionIndicator.Size.Width / 2, y - positionIndicator.Size.Height / 2));
                    }
                    else
                    {
                        positionIndicator.SetLocation(new Point(x - positionIndicator.Size.Width / 2, Size.Height - (y + positionIndicator.Size.Height / 2)));
                    }
                }
                else
                {
                    if (yAxis.IncreaseDirection == FillDirectionType.BottomToTop)
                    {
                        positionIndicator.SetLocation(new Point(Size.Width - (x + positionIndicator.Size.Width / 2), y - positionIndicator.Size.Height / 2));
                    }
                    else
                    {
                        positionIndicator.SetLocation(new Point(Size.Width - (x + positionIndicator.Size.Width / 2), Size.Height - (y + positionIndicator.Size.Height / 2)));
                    }
                }
                // The marker is redrawn so its new location shows immediately.
                positionIndicator.InvalidateVisual();
            }
        }
        #endregion
    }
}
