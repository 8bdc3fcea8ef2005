/*
 * Draws a bar that fills part of a parent BarElement in proportion to the parent's test value
 * within a min-max range, and lets the user recolour, redirect, move and delete it. The
 * constructor either takes colour, fill direction, inversion, location, range and size from a
 * BarGraphicHelper, or centres a default-sized bar in the parent. Range edits and the TestValue
 * setter turn the parent's value into a 0-1 fraction. OnRender maps that fraction onto a rectangle
 * whose anchored edge depends on FillDirection and MinimumPosition. The setters and resizing
 * overwrite static defaults, so each new bar starts from the last settings used.
 */
namespace ZenveTec
{
    using Racelogic.Core;
    using Racelogic.Utilities;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media;
    using Key = System.Windows.Input.Key;
    using Settings;

    /// <summary>
    /// Interaction logic for BarGraphic.xaml
    /// </summary>
    public partial class BarGraphic : ISceneElement, IBarGraphic
    {
        /// <summary>
        /// Fallback size that DefaultSize is reset to when the remembered size grows beyond the
        /// "NewElementSize" resource.
        /// </summary>
        internal static readonly Size OriginalDefaultSize = new Size(100, 30);
        /// <summary>
        /// These statics are shared by every bar: the instance fields below are initialised from
        /// them, and the property setters write back to them, so a new bar inherits the last
        /// colour, direction and minimum position chosen.
        /// </summary>
        private static Color defaultColour = Colors.Red;
        private static FillDirectionType defaultFillDirection = FillDirectionType.LeftToRight;
        private static MinimumValuePosition defaultMinimumPosition = MinimumValuePosition.Left;
        /// <summary>
        /// Updated by every bar's SizeChanged handler, so a bar created without a helper gets the
        /// size of the last resized bar.
        /// </summary>
        internal static Size DefaultSize = OriginalDefaultSize;

        /// <summary>
        /// Holds the two edges valid for the current fill direction: index 0 is the non-inverted
        /// minimum and index 1 the inverted one.
        /// </summary>
        private ReadOnlyCollection<MinimumValuePosition> availableMinimumValueLocations;

        private Color colour = defaultColour;
        private FillDirectionType fillDirection = defaultFillDirection;
        private MinimumValuePosition minimumPosition = defaultMinimumPosition;
        /// <summary>
        /// Fraction of the range already clamped to 0..1; OnRender multiplies it by the actual
        /// width or height.
        /// </summary>
        private double testValue;

        /// <summary>Initializes a new instance of the <see cref="BarGraphic"/> class.</summary>
        /// <param name="parent">Bar Element</param>
        /// <param name="param">Helper Struct Param to Construct Element</param>
        public BarGraphic(BarElement parent, object param)
            : base(ElementType.Bar)
        {
            // The parent is held weakly and cast from Target each time it is used.
            this.ParentElement = new WeakReference(parent);

            this.Range = new MinMaxTestValue(0, 100);
            this.MaintainAspectRatio = false;
            if (param != null && param is BarGraphicHelper)
            {
                var helper = (BarGraphicHelper)param;
                this.colour = helper.Colour;
                this.fillDirection = helper.FillDirection;

                // Must run after fillDirection is assigned from the helper, because
                // GetAvailableMinimumLocations reads that field.
                this.availableMinimumValueLocations = this.GetAvailableMinimumLocations();
                // Inverted picks the second edge; for example, a BottomToTop helper with Inverted
                // set gives Top as the minimum position.
                this.minimumPosition = helper.Inverted ? this.availableMinimumValueLocations[1] : this.availableMinimumValueLocations[0];

                this.SetLocation(helper.Location);

                // The helper packs the range into a Point, with X as the minimum and Y as the
                // maximum.
                this.Range.Minimum = helper.Range.X;
                this.Range.Maximum = helper.Range.Y;
                this.Width = helper.Size.Width;
                this.Height = helper.Size.Height;
            }
            else
            {
                this.availableMinimumValueLocations = this.GetAvailableMinimumLocations();
                // A remembered size larger than the resource value in either dimension is
                // discarded; for example, with a resource of 50, a remembered 100x30 falls back to
                // OriginalDefaultSize.
                if (DefaultSize.Height > (double)Application.Current.Resources["NewElementSize"] || DefaultSize.Width > (double)Application.Current.Resources["NewElementSize"])
                {
                    DefaultSize = OriginalDefaultSize;
                }

                this.Width = DefaultSize.Width;
                this.Height = DefaultSize.Height;
                // Centres the bar in the parent; a 100x30 bar in a 400x200 parent lands at (150,
                // 85).
                this.SetLocation(new Point((parent.Width / 2) - (this.Width / 2), (parent.Height / 2) - (this.Height / 2)));
            }

            // When the range minimum or maximum changes, the parent's raw test value is re-read,
            // so the stored fraction is recomputed against the new bounds.
            this.Range.PropertyChanged += delegate
            {
                this.TestValue = ((BarElement)this.ParentElement.Target).TestValue;
            };

            this.SizeChanged += (s, e) =>
            {
                DefaultSize = new Size(e.NewSize.Width, e.NewSize.Height);
            };

            this.InitializeComponent();

            // Resets the change flags of both the element and its Range, so the values set during
            // construction do not register as edits.
            this.ClearHasChanged();
        }

        /// <summary>Gets a list of the <see cref="MinimumValuePosition"/>s available in this Bar Element.</summary>
        public ReadOnlyCollection<MinimumValuePosition> AvailableMinimumValueLocations
        {
            get => this.availableMinimumValueLocations;

            private set
            {
                this.availableMinimumValueLocations = value;
                this.RaisePropertyChanged(nameof(this.AvailableMinimumValueLocations));
            }
        }

        /// <summary>Gets or sets the colour for this Bar Graphic.</summary>
        public Color Colour
        {
            get => this.colour;

            set
            {
                // Only a real change raises notification, updates the shared default, redraws and
                // marks the element changed.
                if (value != this.colour)
                {
                    this.colour = value;

                    this.RaisePropertyChanged(nameof(this.Colour));

                    defaultColour = value;
                    this.InvalidateVisual();

                    this.HasChanged = true;
                }
            }
        }

        /// <summary>Gets or sets the RGB value for this Bar Graphic's colour.</summary>
        public Color ColourRgb
        {
            // Exposes the colour with its alpha dropped, for RGB-only editing.
            get => Color.FromRgb(this.colour.R, this.colour.G, this.colour.B);

            // Keeps the current alpha and routes through Colour, so the change check, default
            // update and redraw still apply.
            set => this.Colour = Color.FromArgb(this.colour.A, value.R, value.G, value.B);
        }

        /// <summary>Gets the error string for this Bar Graphic element.</summary>
        public override string ErrorString => this.Range.ErrorString;

        /// <summary>Gets or sets the <see cref="FillDirectionType"/> for this Bar Graphic.</summary>
        public FillDirectionType FillDirection
        {
            get => this.fillDirection;

            set
            {
                if (value != this.fillDirection)
                {
                    this.fillDirection = value;

                    this.RaisePropertyChanged(nameof(this.FillDirection));

                    defaultFillDirection = value;
                    // The list is rebuilt from the new fillDirection, so that field has to be
                    // assigned first. The bound list is then replaced before MinimumPosition is
                    // reset to its first, non-inverted entry.
                    this.AvailableMinimumValueLocations = this.GetAvailableMinimumLocations();
                    this.MinimumPosition = this.AvailableMinimumValueLocations[0];
                    this.InvalidateVisual();

                    this.HasChanged = true;
                }
            }
        }

        /// <summary>Gets a value indicating whether Bar Graphic checks have passed to be called okay to save.</summary>
        public override bool IsOkToSave => this.Range.IsOkToSave;

        /// <summary>Gets or sets a value indicating whether <see cref="MaintainAspectRatio"/> is ordered to be true.</summary>
        public override bool MaintainAspectRatio
        {
            // The getter reports false whatever value is set; the setter only forwards the value
            // to the base class.
            get => false;

            set => base.MaintainAspectRatio = value;
        }

        /// <summary>Gets or sets the <see cref="MinimumValuePosition"/> property.</summary>
        public MinimumValuePosition MinimumPosition
        {
            get => this.minimumPosition;

            set
            {
                if (value != this.minimumPosition)
                {
                    this.minimumPosition = value;

                    this.RaisePropertyChanged(nameof(this.MinimumPosition));

                    defaultMinimumPosition = value;
                    this.InvalidateVisual();

                    this.HasChanged = true;
                }
            }
        }

        /// <summary>Gets the <see cref="MinMax"/> for this Bar Graphic.</summary>
        public MinMax Range { get; private set; }

        /// <summary>
        /// Explicit interface members expose just the range bounds to IBarGraphic consumers.
        /// </summary>
        double IBarGraphic.RangeMinimum => this.Range.Minimum;

        double IBarGraphic.RangeMaximum => this.Range.Maximum;

        protected override bool CanSelectBackgroundImage => false;

        protected internal override bool IsParentElement => false;

        /// <summary> Gets a value of the maximum supported image based off the dimensions of the parent element.</summary>
        /// <returns>Size value of the maximum supported image based off the dimensions of the parent element</returns>
        protected internal override Size MaximumImageSize => ((Element)this.ParentElement.Target).Size;

        /// <summary>
        /// One-shot flag that OnRender checks: after a render with it set, it is cleared and
        /// "Bar.Rendered" is raised.
        /// </summary>
        internal bool SaveChangesRequired { get; set; }

        internal double TestValue
        {
            get => this.testValue;

            set
            {
                // FindExactValue receives the range bounds and the 0..1 target span; whatever it
                // returns is clamped into 0..1 by the next two checks before a redraw is
                // requested.
                this.testValue = Maths.FindExactValue(this.Range.Minimum, this.Range.Maximum, value, 0, 1);

                if (this.testValue < 0)
                {
                    this.testValue = 0;
                }

                if (this.testValue > 1)
                {
                    this.testValue = 1;
                }

                this.InvalidateVisual();
            }
        }

        private DynamicAdorner Adorner { get; set; }

        protected internal override void OnKeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Up:
                case Key.Right:
                case Key.Down:
                case Key.Left:
                {
                    // The parent's adorner is refreshed only when Move reports that the bar
                    // actually moved; the key is marked handled either way.
                    bool moved = this.Move(e.Key);
                    if (moved)
                    {
                        ((BarElement)this.ParentElement.Target).InvalidateAdorner(this);
                    }

                    e.Handled = true;
                    break;
                }

                case Key.Delete:
                case Key.Back:
                    {
                        // Removes just this bar when the parent's RemoveBar command allows it;
                        // otherwise the whole parent element is deleted.
                        if (((BarElement)this.ParentElement.Target).RemoveBar.CanExecute(null))
                        {
                            ((BarElement)this.ParentElement.Target).RemoveBar.Execute(null);
                        }
                        else
                        {
                            ((BarElement)this.ParentElement.Target).DeleteElement.Execute(null);
                        }

                        e.Handled = true;
                        break;
                    }

                default:
                    {
                        // Any other key falls through to the base handling.
                        base.OnKeyDown(sender, e);
                        break;
                    }
            }
        }

        /// <summary>Renders a Bar</summary>
        /// <param name="drawingContext">Rendering Frame</param>
        protected override void OnRender(DrawingContext drawingContext)
        {
            var myPen = new Pen(Brushes.Black, 1) { DashStyle = DashStyles.Dash };
            // The dashed outline, with a fully transparent fill, shows the bar's bounds only when
            // transparent elements are shown or the parent is selected.
            if (MySettings.ShowTransparentElements || ((Element)this.ParentElement.Target).IsSelected)
            {
                drawingContext.DrawRectangle(new SolidColorBrush(Color.FromArgb(0x00, 0xFF, 0xFF, 0xFF)), myPen, new Rect(0, 0, this.ActualWidth, this.ActualHeight));
            }

            // Let's make sure the BarGraphic is transparent, in case the user hasn't specified a background image
            myPen = null;
            drawingContext.DrawRectangle(new SolidColorBrush(Color.FromArgb(0x00, 0xFF, 0xFF, 0xFF)), myPen, new Rect(0, 0, this.ActualWidth, this.ActualHeight));

            // Each case flips the fraction when the minimum sits on the edge opposite the
            // rectangle's anchor, so the bar always grows away from the minimum edge.
            double fillValue = this.TestValue;
            var fillBrush = new SolidColorBrush(this.Colour);
            myPen = new Pen(fillBrush, 1);
            switch (this.FillDirection)
            {
                case FillDirectionType.LeftToRight:
                    {
                        // With the minimum on the right, a fraction of 0.25 becomes 0.75, so a
                        // rectangle 75% wide is drawn from the left edge.
                        if (this.minimumPosition != MinimumValuePosition.Left)
                        {
                            fillValue = 1 - fillValue;
                        }

                        if (fillValue != 0)
                        {
                            drawingContext.DrawRectangle(fillBrush, myPen, new Rect(0, 0, this.ActualWidth * fillValue, this.ActualHeight));
                        }

                        break;
                    }

                case FillDirectionType.RightToLeft:
                    {
                        // The rectangle spans from ActualWidth * fillValue to the right edge.
                        // Drawing is skipped when that span would be empty: at fraction 1 with the
                        // minimum on the left, or at fraction 0 with the minimum on the right.
                        if ((this.minimumPosition != MinimumValuePosition.Left || fillValue != 1) && (this.minimumPosition != MinimumValuePosition.Right || fillValue != 0))
                        {
                            // With the minimum on the right, a fraction of 0.25 becomes 0.75, so
                            // the rectangle covers the rightmost 25% of the width.
                            if (this.minimumPosition == MinimumValuePosition.Right)
                            {
                                fillValue = 1 - fillValue;
                            }

                            drawingContext.DrawRectangle(fillBrush, myPen, new Rect(this.ActualWidth * fillValue, 0, this.ActualWidth * (1 - fillValue), this.ActualHeight));
                        }

                        break;
                    }

                case FillDirectionType.TopToBottom:
                    {
                        // With the minimum at the bottom, the fraction is flipped, so a full value
                        // leaves nothing drawn from the top.
                        if (this.minimumPosition != MinimumValuePosition.Top)
                        {
                            fillValue = 1 - fillValue;
                        }

                        if (fillValue != 0)
                        {
                            // Anchored to the top edge, so the bottom of the rectangle moves up
                            // as fillValue shrinks.
                            drawingContext.DrawRectangle(fillBrush, myPen, new Rect(0, 0, this.ActualWidth, this.ActualHeight * fillValue));
                        }

                        break;
                    }

                case FillDirectionType.BottomToTop:
                    {
                        // Mirrors the RightToLeft skip rule on the vertical axis, with Top and
                        // Bottom in place of Left and Right.
                        if ((this.minimumPosition != MinimumValuePosition.Top || fillValue != 1) && (this.minimumPosition != MinimumValuePosition.Bottom || fillValue != 0))
                        {
                            if (this.minimumPosition == MinimumValuePosition.Bottom)
                            {
                                fillValue = 1 - fillValue;
                            }

                            // Anchored to the bottom edge; the filled height is 1 - fillValue of the
                            // control.
                            drawingContext.DrawRectangle(fillBrush, myPen, new Rect(0, this.ActualHeight * fillValue, this.ActualWidth, this.ActualHeight * (1 - fillValue)));
                        }

                        break;
                    }
            }

            // Lets a change be reported only after the bar has been redrawn with its new state.
            if (this.SaveChangesRequired)
            {
                this.SaveChangesRequired = false;
                this.RaiseOnHasChanged("Bar.Rendered");
            }
        }

        /// <summary>
        /// The range keeps its own change flag, so it is cleared alongside the element's.
        /// </summary>
        internal override void ClearHasChanged()
        {
            base.ClearHasChanged();
            this.Range.ClearHasChanged();
        }

        /// <summary>
        /// Reads the fillDirection field. For each direction, the first entry is the edge the fill
        /// grows from and the second is the inverted choice.
        /// </summary>
        private ReadOnlyCollection<MinimumValuePosition> GetAvailableMinimumLocations()
        {
            var locations = new List<MinimumValuePosition>();
            switch (this.fillDirection)
            {
                case FillDirectionType.TopToBottom:
                {
                    locations.Add(MinimumValuePosition.Top);
                    locations.Add(MinimumValuePosition.Bottom);
                    break;
                }

                case FillDirectionType.LeftToRight:
                {
                    locations.Add(MinimumValuePosition.Left);
                    locations.Add(MinimumValuePosition.Right);
                    break;
                }

                case FillDirectionType.RightToLeft:
                {
                    locations.Add(MinimumValuePosition.Right);
                    locations.Add(MinimumValuePosition.Left);
                    break;
                }

                case FillDirectionType.BottomToTop:
                {
                    locations.Add(MinimumValuePosition.Bottom);
                    locations.Add(MinimumValuePosition.Top);
                    break;
                }
            }

            return new ReadOnlyCollection<MinimumValuePosition>(locations);
        }
    }
}
