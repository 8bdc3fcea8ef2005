/*
 * Implements the needle part of a gauge: an element that holds the needle image, a rotation
 * direction, a number of rotations and the minimum and maximum rotation angles that bound the
 * needle's sweep. Each needle keeps a weak reference to its parent GaugeElement, which it calls to
 * move, centre or delete the needle and whose size limits the needle image. A NeedleCrossHair
 * child, shown only while the needle is selected, marks the rotation point and is drawn in an
 * adorner added once the layout is known. Location, cross-hair location and size passed to
 * Initialise are held until the first LayoutUpdated, then applied and the changed flag cleared.
 * SetRotationAngle turns a test value into an angle between the two limits.
 */
using ActiproSoftware.Windows.Controls;
using Racelogic.Core;
using Racelogic.Core.Win;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using ZenveTec.Properties;
using ZenveTec.Settings;
using MelmevoCommand = Racelogic.Core.Win.RacelogicCommand;

namespace ZenveTec
{
    /// <summary>
    /// Interaction logic for NeedleElement.xaml
    /// </summary>
    public partial class NeedleElement : Element, INeedleElement
    {
        /// <summary>
        /// These defaults equal what Reset gives for one rotation: maximum 180 and minimum -(180 -
        /// 1) = -179, a span of 359 degrees.
        /// </summary>
        private int maximumRotationAngle = 180;
        private int maximumRotationAngleAllowed = 180;
        private int minimumRotationAngle = -179;
        private int minimumRotationAngleAllowed = -179;
        private int numberOfRotations = 1;
        private RotationType rotation;
        private int rotationAngle;


        /// <summary>
        /// ParentElement must be assigned before Reset runs, because ExecuteReset reads the parent
        /// gauge; Reset then sets the angle limits from NumberOfRotations and leaves both limits
        /// marked as not set.
        /// </summary>
        internal NeedleElement(GaugeElement parent, string needleImage)
            : base(ElementType.Needle)
        {
            ParentElement = new WeakReference(parent);

            MinimumNumberOfRotations = 1;
            MaximumNumberOfRotations = 10;

            MoveRotationAngle = new MelmevoCommand(ExecuteMoveRotationAngle, CanMoveRotationAngle);
            SetToZero = new MelmevoCommand(ExecuteSetToZero, CanSetToZero);
            SetMinimum = new MelmevoCommand(ExecuteSetMinimum, CanSetMinimum);
            SetMaximum = new MelmevoCommand(ExecuteSetMaximum, CanSetMaximum);
            CentreOnGauge = new MelmevoCommand(ExecuteCentreOnGauge, CanCentreOnGauge);
            Reset = new MelmevoCommand(ExecuteReset, CanReset);

            Reset.Execute(null);
            backgroundImage = needleImage;

            CrossHair = new NeedleCrossHair(this);
            Binding binding = new Binding("IsSelected")
            {
                Source = this,
                Mode = BindingMode.OneWay,
                Converter = (System.Windows.Data.IValueConverter)System.Windows.Application.Current.Resources["BoolToVisibilityConverter"],
            };
            CrossHair.SetBinding(VisibilityProperty, binding);
            // The cross hair's selection is forwarded to the needle, and a move of the cross hair
            // is reported as a change of RotationPoint, which reads its value from the cross hair.
            CrossHair.PropertyChanged += (s, e) =>
            {
                if (string.Equals(e.PropertyName, "IsSelected"))
                {
                    //An element selection has changed
                    if (CrossHair.IsSelected & !IsSelected)
                        IsSelected = true;
                    return;
                }
                if (string.Equals(e.PropertyName, "Location"))
                {
                    RaisePropertyChanged("RotationPoint");
                }
            };
            InitializeComponent();
        }
        
        public ICommand CentreOnGauge { get; private set; }

        public NeedleCrossHair CrossHair { get; private set; }

        /// <summary>
        /// Override is IsSelected to deselect the cross hair
        /// </summary>
        public override bool IsSelected
        {
            get { return base.IsSelected; }
            set    
            {
                // Selection and rotation are linked both ways: selecting the needle returns it to
                // 0 degrees, and a non-zero RotationAngle deselects it, so the needle can only be
                // selected while unrotated.
                base.IsSelected = value;
                if (value)
                    RotationAngle = 0;
                if (!value & CrossHair.IsSelected)
                {
                    //The needle has been deselected so deselect the cross hair as well
                    CrossHair.IsSelected = false;
                }
            }
        }

        public int MaximumNumberOfRotations { get; private set; }

        public int MinimumNumberOfRotations { get; private set; }

        public int MaximumRotationAngle
        {
            get { return maximumRotationAngle; }
            set
            {
                // The value is applied even when unchanged if the maximum has not been set, so
                // that an explicit setting always marks it as set. It also moves the allowed
                // maximum, which can in turn move the allowed minimum.
                if (value != maximumRotationAngle || !MaximumIsSet)
                {
                    maximumRotationAngle = value;
                    MaximumRotationAngleAllowed = value;
                    MaximumIsSet = true;
                    RaisePropertyChanged("MaximumRotationAngle");
                    HasChanged = true;
                }
            }
        }

        public int MaximumRotationAngleAllowed
        {
            get { return maximumRotationAngleAllowed; }
            set
            {
                if (value != maximumRotationAngleAllowed)
                {
                    maximumRotationAngleAllowed = value;
                    if (!MinimumIsSet)
                    {
                        // The expression reduces to value - (360 * NumberOfRotations - 1); with
                        // one rotation and a maximum of 180 it gives 180 - 359 = -179, so while
                        // only one limit is chosen the other stays a full sweep away.
                        MinimumRotationAngleAllowed = value - ((180 * NumberOfRotations) - -((180 * NumberOfRotations) - 1));
                    }
                    RaisePropertyChanged("MaximumRotationAngleAllowed");
                }
            }
        }

        public int MinimumRotationAngle
        {
            get { return minimumRotationAngle; }
            set
            {
                // As with the maximum, an unchanged value still marks the minimum as set and
                // updates the allowed minimum.
                if (value != minimumRotationAngle || !MinimumIsSet)
                {
                    minimumRotationAngle = value;
                    MinimumRotationAngleAllowed = value;
                    MinimumIsSet = true;
                    RaisePropertyChanged("MinimumRotationAngle");
                    HasChanged = true;
                }
            }
        }

        public int MinimumRotationAngleAllowed
        {
            get { return minimumRotationAngleAllowed; }
            set
            {
                if (value != minimumRotationAngleAllowed)
                {
                    minimumRotationAngleAllowed = value;
                    if (!MaximumIsSet)
                    {
                        // Mirror of the maximum rule: the allowed maximum becomes value + (360 *
                        // NumberOfRotations - 1); for two rotations and a minimum of -359 it gives
                        // -359 + 719 = 360.
                        MaximumRotationAngleAllowed = value + ((180 * NumberOfRotations) - -((180 * NumberOfRotations) - 1));
                    }
                    RaisePropertyChanged("MinimumRotationAngleAllowed");
                }
            }
        }

        public ICommand MoveRotationAngle { get; private set; }

        public int NumberOfRotations
        {
            get { return numberOfRotations; }
            set
            {
                // Values outside MinimumNumberOfRotations..MaximumNumberOfRotations (1 to 10) or
                // equal to the current count are ignored without notice.
                if (value != numberOfRotations && value >= MinimumNumberOfRotations && value <= MaximumNumberOfRotations)
                {
                    this.numberOfRotations = value;
                    // Change notification for the parent gauge is suppressed only around this
                    // notification, and it is only cleared when SetSupressIHasChanged returned
                    // true.
                    var supress = Element.SetSupressIHasChanged((Element)ParentElement.Target);
                    RaisePropertyChanged("NumberOfRotations");
                    if (supress)
                        Element.ClearSupressIHasChanged((Element)ParentElement.Target);
                    // A new rotation count discards the chosen limits: Reset sets them to plus and
                    // minus about 180 degrees per rotation and marks both as unset.
                    Reset.Execute(null);
                    HasChanged = true;                    
                }
            }
        }

        public ICommand Reset { get; private set; }

        public RotationType Rotation
        {
            get { return rotation; }
            set
            {
                // The setter raises its notifications even when the direction is unchanged,
                // because the direction decides which limit the commands and SetRotationAngle
                // treat as the start of the sweep.
                rotation = value;
                var supress = Element.SetSupressIHasChanged((Element)ParentElement.Target);
                RaisePropertyChanged("Rotation");
                RaisePropertyChanged("MinimumRotationAngle");
                if (supress)
                    Element.ClearSupressIHasChanged((Element)ParentElement.Target);
                RaisePropertyChanged("MaximumRotationAngle");
                RaisePropertyChanged("RotationAngle");

                HasChanged = true;
            }
        }

        public int RotationAngle
        {
            get { return rotationAngle; }
            set
            {
                // The angle itself is not checked against the allowed range here; only the
                // MoveRotationAngle command enforces MinimumRotationAngleAllowed and
                // MaximumRotationAngleAllowed.
                rotationAngle = value;
                RaisePropertyChanged("RotationAngle");
                if (value != 0 && IsSelected)
                {
                    //Deselect the needle if the rotation angle is no longer 0degrees
                    IsSelected = false;
                }
            }
        }

        /// <summary>
        /// Sets the rotation point of the cross hair
        /// </summary>
        public Point RotationPoint
        {
            get { return CrossHair.RotationPoint; }
            set
            {
                // A new point is passed to the cross hair and marks the needle as changed only if
                // it differs in X or Y.
                if (value.X != RotationPoint.X || value.Y != RotationPoint.Y)
                {
                    CrossHair.SetRotationPoint(value);
                    RaisePropertyChanged("RotationPoint");
                    HasChanged = true;
                }
            }
        }

        /// <summary>
        /// The CrossHairLocation is the centre of the GaugeElement
        /// </summary>
        Point INeedleElement.CrossHairLocation
        {
            get 
            {
                return CrossHair.Location;
            }
        }

        public ICommand SetMaximum { get; private set; }
        public ICommand SetMinimum { get; private set; }
        public ICommand SetToZero { get; private set; }

        internal DynamicAdorner CrossHairAdorner { get; private set; }

        protected override void ElementLayoutUpdated(object sender, EventArgs e)
        {
            // The body runs only once the element is in an adorner layer; with no layer nothing is
            // done.
            AdornerLayer layer = AdornerLayer.GetAdornerLayer(this);
            if (layer != null)
            {
                var supress = Element.SetSupressIHasChanged((Element)ParentElement.Target);

                // With no image the needle takes no space; otherwise the stored image path is
                // assigned again so the image is applied now that the layout exists.
                if (string.IsNullOrEmpty(this.BackgroundImage))
                {
                    this.Width = 0;
                    this.Height = 0;
                }
                else
                {
                    this.BackgroundImage = backgroundImage;
                }

                CrossHairAdorner = new DynamicAdorner(this, CrossHair);
                layer.Add(CrossHairAdorner);

                // The changed flag is cleared before the base handler runs and RotationPoint is
                // raised, so this layout setup does not count as an edit.
                ClearHasChanged();                
                base.ElementLayoutUpdated(sender, e);
                RaisePropertyChanged("RotationPoint");

                if (supress)
                    Element.ClearSupressIHasChanged((Element)ParentElement.Target);
            }
        }

        protected override void ExecuteSetBackgroundImage(object param)
        {
            base.ExecuteSetBackgroundImage(ZenveTec.Properties.Resources.SelectNeedleImage);
        }

        protected internal override void OnKeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Left:
                case Key.Right:
                case Key.Up:
                case Key.Down:
                    // The parent gauge is only told of the new location when Move reports that the
                    // needle actually moved; arrow keys are marked handled either way.
                    if (Move(e.Key))
                    {
                        ((GaugeElement)ParentElement.Target).SetNeedleLocation(Location);
                    }
                    e.Handled = true;
                    break;
                case Key.Back:
                // Backspace and Delete are passed to the parent gauge's DeleteElement command
                // instead of being handled by the needle.
                case Key.Delete:
                    ((GaugeElement)ParentElement.Target).DeleteElement.Execute(null);
                    e.Handled = true;
                    break;
                default:
                    base.OnKeyDown(sender, e);
                    break;
            }
        }

        protected override void DisplayImageTooLargeErrorMessage()
        {
            // The size in the message is MaximumImageSize, which is the parent gauge's size.
            ThemedMessageBox.Show(System.Windows.Application.Current.MainWindow, string.Format(ZenveTec.Properties.Resources.ImageExceedsMaximumSize, MaximumImageSize.Width, MaximumImageSize.Height) 
                + System.Environment.NewLine + ZenveTec.Properties.Resources.UnableToSetAsNeedleImage);
        }

        /// <summary>
        /// Both arc ends are stored according to the rotation direction: for arc (-90, 90) a
        /// clockwise needle gets minimum -90 and maximum 90, an anticlockwise needle gets minimum
        /// 90 and maximum -90.
        /// </summary>
        internal void Initialise(Point location, string background, Point range, Point arc, RotationType rotation, Point crossHairLocation, int numberOfRotations, Size? size)
        {
            var supress = Element.SetSupressIHasChanged((Element)ParentElement.Target);

            // Layout-dependent values are deferred: LoadDefaultProperties receives the size, and
            // the location and cross-hair location are held in NewLocation and
            // NewCrossHairLocation for NeedleElement_LayoutUpdated.
            LoadDefaultProperties(location, background, false, "", null, null, size);
            
            //These properties are only set and reported after the Layoutupdate is complete
            //This is so the location and size of the adorners are known
            NewLocation = location;
            NewCrossHairLocation = crossHairLocation;
            Rotation = rotation;
            // NumberOfRotations must be set before the limits, because a change of count runs
            // Reset, which would overwrite the limits and mark them unset.
            NumberOfRotations = numberOfRotations;
            MinimumRotationAngle = rotation == RotationType.Clockwise ? (int)arc.X : (int)arc.Y;
            MinimumIsSet = true;
            MaximumRotationAngle = rotation == RotationType.Clockwise ? (int)arc.Y : (int)arc.X;            
            MaximumIsSet = true;
            // The handler removes itself on its first call, so the pending values are applied
            // once.
            LayoutUpdated += NeedleElement_LayoutUpdated;

            if (supress)
                Element.ClearSupressIHasChanged((Element)ParentElement.Target);
        }

        internal override void AddDynamicLayerAdorner()
        {
            // Any existing adorner is removed first so the cross hair is never added twice.
            if (CrossHairAdorner != null)
            {
                RemoveDynamicLayerAdorner();
            }

            AdornerLayer layer = AdornerLayer.GetAdornerLayer(this);

            if (layer != null)
            {
                CrossHairAdorner = new DynamicAdorner(this, CrossHair);
                layer.Add(CrossHairAdorner);
            }
        }

        internal override void RemoveDynamicLayerAdorner()
        {
            if (CrossHairAdorner != null)
            {
                AdornerLayer layer = AdornerLayer.GetAdornerLayer(this);
                if (layer != null)
                {
                    layer.Remove(CrossHairAdorner);
                }
                // The adorner is released and cleared even when no adorner layer is found, so a
                // later AddDynamicLayerAdorner starts fresh.
                CrossHairAdorner.RemoveChild();
                CrossHairAdorner = null;
            }
        }

        /// <summary>
        /// Sets the rotation angle is in proportion to the test value
        /// </summary>
        /// <param name="range"></param>
        internal void SetRotationAngle(MinMaxTestValue range)
        {
            // The test range is handed to Maths.FindExactValue with the angle limits as the output
            // range; for anticlockwise the limits are passed in reverse order, and the result is
            // truncated to an int by the cast.
            if (rotation == RotationType.Clockwise)
            {
                RotationAngle = (int)Maths.FindExactValue(range.Minimum, range.Maximum, range.TestValue, minimumRotationAngle, maximumRotationAngle);
            }
            else
            {
                RotationAngle = (int)Maths.FindExactValue(range.Minimum, range.Maximum, range.TestValue, maximumRotationAngle, minimumRotationAngle);
            }
        }

        internal override Element ChildElement 
        { 
            get
            {
                return CrossHair;
            }
        }

        internal override bool CanSelect 
        { 
            get
            {
                return true;
            }
        }

        protected internal override bool IsParentElement 
        { 
            get
            {
                return false;
            }
        }

        protected internal override Size MaximumImageSize  
        {   
            get 
            {
                // The needle image may be no larger than its parent gauge.
                return ((Element)ParentElement.Target).Size;
            }
        }

        public override string ErrorString
        {
            get
            {
                // One message line is added for each failed check, so an empty string means the
                // needle passes all four checks that IsOkToSave applies.
                var str = new StringBuilder();

                if (!File.Exists(BackgroundImage))
                {
                    str.AppendLine(ZenveTec.Properties.Resources.BackgroundImageNotSet);
                }
                if (!MinimumIsSet)
                {
                    str.AppendLine(ZenveTec.Properties.Resources.MinimumRotationAngleNotSet);
                }
                if (!MaximumIsSet)
                {
                    str.AppendLine(ZenveTec.Properties.Resources.MaximumRotationAngleNotSet);
                }
                if (MinimumRotationAngle == MaximumRotationAngle)
                {
                    str.AppendLine(ZenveTec.Properties.Resources.MaximunRotationMustBeDifferentToMinimum);
                }
                return str.ToString();
            }
        }

        public override bool IsOkToSave
        {
            get
            {
                return MinimumIsSet && MaximumIsSet && MinimumRotationAngle != MaximumRotationAngle && File.Exists(BackgroundImage);
            }
        }

        bool MaximumIsSet
        {
            get;
            set;
        }

        bool MinimumIsSet
        {
            get;
            set;
        }

        private Point? NewLocation
        {
            get;
            set;
        }

        private Point? NewCrossHairLocation
        {
            get;
            set;
        }

        #region Private Methods

        /// <summary>
        /// The needle can only be centred while unrotated, which also matches the only state in
        /// which it can be selected.
        /// </summary>
        private bool CanCentreOnGauge(object param)
        {
            return (RotationAngle == 0);
        }

        private bool CanMoveRotationAngle(object param)
        {
            // Which limit applies depends on direction: clockwise Left lowers the angle, so it is
            // allowed only above MinimumRotationAngleAllowed; for example a clockwise needle at
            // -179 with the default limits cannot rotate left. A parameter other than "Left" or
            // "Right" gives false.
            switch ((string)param)
            {
                case "Left":    //Rotate Left
                    if (Rotation == RotationType.Clockwise)
                    {
                        return RotationAngle > MinimumRotationAngleAllowed;
                    }
                    else
                    {
                        return RotationAngle < MaximumRotationAngleAllowed;
                    } 
                case "Right":    //Rotate Right
                    if (Rotation == RotationType.Clockwise)
                    {
                        return RotationAngle < MaximumRotationAngleAllowed;
                    }
                    else
                    {
                        return RotationAngle > MinimumRotationAngleAllowed;
                    } 
            }
            return false;
        }

        private bool CanReset(object param)
        {
            return true;
        }

        private bool CanSetMaximum(object param)
        {
            return true;
        }

        private bool CanSetMinimum(object param)
        {
            return true;
        }

        private bool CanSetToZero(object param)
        {
            return true;
        }

        private void ExecuteCentreOnGauge(object param)
        {
            ((GaugeElement)ParentElement.Target).SetNeedleLocation();
        }

        private void ExecuteMoveRotationAngle(object param)
        {
            // Each step changes the angle by one degree, with the sign of Left and Right swapped
            // for anticlockwise needles to match CanMoveRotationAngle.
            switch ((string)param)
            {
                case "Left":    //Rotate Left
                    if (Rotation == RotationType.Clockwise)
                    {
                        RotationAngle = RotationAngle - 1;                        
                    }
                    else
                    {
                        RotationAngle = RotationAngle + 1;
                    } 
                    break;
                case "Right":    //Rotate Right
                    if (Rotation == RotationType.Clockwise)
                    {
                        RotationAngle = RotationAngle + 1;
                    }
                    else
                    {
                        RotationAngle = RotationAngle - 1;
                    } 
                    break;
            }
        }

        private void ExecuteReset(object param)
        {
            GaugeElement gauge = (GaugeElement)ParentElement.Target;
            // Suppression covers only the angle reset and the maximum; the minimum and the
            // clearing of both set flags happen after it is cleared.
            var supress = Element.SetSupressIHasChanged(gauge);
            RotationAngle = 0;
            // For N rotations the maximum becomes 180 * N and the minimum -(180 * N - 1); with two
            // rotations that is 360 and -359.
            MaximumRotationAngle = (180 * this.numberOfRotations);
            if (supress)
                Element.ClearSupressIHasChanged(gauge);
            MinimumRotationAngle = -(this.maximumRotationAngle - 1);
            // Both flags are cleared last because the setters above mark each limit as set.
            MaximumIsSet = false;
            MinimumIsSet = false;
        }

        private void ExecuteSetMaximum(object param)
        {
            // An int parameter overrides the current angle; any other parameter uses
            // RotationAngle.
            int value = RotationAngle;
            if (param is int)
            {
                value = (int)param;
            }
            // The direction decides which stored limit is written: for an anticlockwise needle the
            // end of the sweep is kept in MinimumRotationAngle, matching the swap in Initialise
            // and SetRotationAngle.
            if (Rotation == RotationType.Clockwise)
            {
                MaximumRotationAngle = value;
            }
            else
            {
                MinimumRotationAngle = value;
            }
        }

        private void ExecuteSetMinimum(object param)
        {
            int value = RotationAngle;
            if (param is int)
            {
                value = (int)param;
            }
            // Mirror of ExecuteSetMaximum: clockwise writes the minimum, anticlockwise writes the
            // maximum.
            if (Rotation == RotationType.Clockwise)
            {
                MinimumRotationAngle = value;
            }
            else
            {
                MaximumRotationAngle = value;
            }            
        }

        private void ExecuteSetToZero(object param)
        {
            RotationAngle = 0;
        }

        /// <summary>
        /// Sets the pending location of the NeedleCrossHair and the pending location and size of the element
        /// once the layout has been updated, then clears the changed flag.
        /// </summary>
        private void NeedleElement_LayoutUpdated(object sender, EventArgs e)
        {
            // Unsubscribing first makes this handler run only on the first layout pass after
            // Initialise.
            LayoutUpdated -= NeedleElement_LayoutUpdated;

            if (NewCrossHairLocation != null)
            {
                CrossHair.SetLocation((Point)NewCrossHairLocation);
                NewCrossHairLocation = null;
                // The adorner is redrawn so the cross hair appears at its new location.
                if (CrossHairAdorner != null)
                    CrossHairAdorner.InvalidateVisual();
            }

            if (NewLocation != null)
            {
                SetLocation((Point)NewLocation);
                // The canvas position is set from Location after SetLocation rather than from the
                // pending value directly.
                Canvas.SetLeft(this, Location.X);
                Canvas.SetTop(this, Location.Y);
                NewLocation = null;
            }

            if (RequiredSize != null)
            {
                this.Size = new Size(((Size)RequiredSize).Width, ((Size)RequiredSize).Height);
                RequiredSize = null;
            }
            // Clearing last keeps the applied pending location, cross-hair location and size from
            // marking the needle as changed.
            ClearHasChanged();
        }

        #endregion
    }
}
