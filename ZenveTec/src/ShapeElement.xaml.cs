/*
 * Draws a shape element (line, rectangle, ellipse, triangle or semicircle) at the element's actual
 * size and exposes its style as properties that raise change notifications. Each style setter
 * follows one sequence: store the value, raise PropertyChanged, for most properties copy the value
 * into ShapeElementDefaults so later elements start from it, request a redraw, and mark the
 * element changed. OnRender and GetThumbnailImage both go through RenderShape, which picks the
 * drawing for the current shape and pulls every outline in by half the line thickness.
 * Construction sets only the shape type. Initialise then applies a full set of values on the UI
 * dispatcher and clears the changed flag.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Xml.Linq;
using ZenveTec.Settings;
using System.Collections.ObjectModel;
using Racelogic.Core;

namespace ZenveTec
{
    /// <summary>
    /// Interaction logic for ShapeElement.xaml
    /// </summary>
    public partial class ShapeElement : Element, IShapeElement
    {
        /// <summary>
        /// Ratio between a non-line shape's smallest side and its line thickness. MinimumSize and
        /// MaximumLineThicknessConverter both use it, so the thickest stroke the converter allows
        /// still fits the smallest size MinimumSize allows.
        /// </summary>
        internal static int MaximumLineThicknessScale = 3;
        /// <summary>
        /// Counter shared by all instances, passed by ref to the base GetUniqueSaveName so that one
        /// "Shape_" name sequence spans every shape element.
        /// </summary>
        internal static int Count = 0;

        /// <summary>
        /// Starting values come from ShapeElementDefaults, which most setters below overwrite. A
        /// new element therefore starts with the style last chosen on any shape element.
        /// </summary>
        private AngleOfRotationType angleOfRotation = ShapeElementDefaults.AngleOfRotation;
        private Color colour = ShapeElementDefaults.Colour;
        private int cornerRadius = ShapeElementDefaults.CornerRadius;
        private bool isFilled = ShapeElementDefaults.IsFilled;
        private FillDirectionType lineDirection = ShapeElementDefaults.LineDirection;
        private int lineThickness = ShapeElementDefaults.LineThickness;
        private ShapeType shape = ShapeElementDefaults.Shape;


        /// <summary>
        /// param should be one of the exact strings in the switch; "SemiCircle" maps to
        /// ShapeType.Semicircle. Anything else, including null or a non-string, leaves the default
        /// shape. The field is set directly, so no notification, default update or changed flag
        /// results.
        /// </summary>
        internal ShapeElement(object param) :
            base(ElementType.Shape)
		{
            SaveName = GetUniqueSaveName();
            // Only these two directions are offered. RenderShape uses them for lines to choose the
            // top corner the line starts from.
            this.AvailableFillDirection = new ReadOnlyCollection<FillDirectionType>
                (new List<FillDirectionType> { FillDirectionType.LeftToRight, FillDirectionType.RightToLeft });
            MaintainAspectRatio = false;

            switch (param as string)
            {
                case "Line":
                    this.shape = ShapeType.Line;
                    break;

                case "Rectangle":
                    this.shape = ShapeType.Rectangle;
                    break;

                case "Ellipse":
                    this.shape = ShapeType.Ellipse;
                    break;

                case "Triangle":
                    this.shape = ShapeType.Triangle;
                    break;

                case "SemiCircle":
                    this.shape = ShapeType.Semicircle;
                    break;
            }

            this.InitializeComponent();
        }


		/// <summary>
		/// A line only needs room for its stroke, so it may shrink to one thickness square. Other
		/// shapes need three thicknesses per side. Example: LineThickness 4 gives 4 by 4 for a line
		/// and 12 by 12 otherwise.
		/// </summary>
		internal override Size MinimumSize
		{
			get
			{
				return Shape == ShapeType.Line ? 
					new Size(LineThickness, LineThickness) :
					new Size(LineThickness * MaximumLineThicknessScale, LineThickness * MaximumLineThicknessScale);
			}
		}

        public ReadOnlyCollection<FillDirectionType> AvailableFillDirection { get; private set; }

        public AngleOfRotationType AngleOfRotation
        {
            get { return angleOfRotation; }
            set
            {
                // Assigning the current value again is ignored, so there is no redraw and no
                // changed flag. A new value also becomes the starting value for later shape
                // elements.
                if (value != this.angleOfRotation)
                {
                    this.angleOfRotation = value;
                    RaisePropertyChanged("AngleOfRotation");
                    ShapeElementDefaults.AngleOfRotation = value;
                    InvalidateVisual();
                    HasChanged = true;
                    RaiseOnHasChanged("AngleOfRotation");
                }
            }
        }

        public Color Colour
        {
            get { return colour; }
            set
            {
                // A change here also changes what ColourRgb and Opaqueness return, but only Colour
                // is announced. Initialise raises the other two itself.
                if (value != colour)
                {
                    colour = value;
                    RaisePropertyChanged("Colour");
                    ShapeElementDefaults.Colour = value;
                    InvalidateVisual();
                    HasChanged = true;
                    RaiseOnHasChanged("Colour");
                }
            }
        }

        /// <summary>
        /// Colour without its alpha. The getter returns an opaque copy. The setter keeps the
        /// current alpha, takes red, green and blue from the value, and goes through Colour so the
        /// usual notifications run.
        /// </summary>
        public Color ColourRgb
        {
            get { return Color.FromRgb(colour.R, colour.G, colour.B); }
            set
            {
                Colour = Color.FromArgb(colour.A, value.R, value.G, value.B);
            }
        }

        /// <summary>
        /// RenderShape multiplies this by 10 when drawing rectangle corners; no other shape reads
        /// it.
        /// </summary>
        public int CornerRadius
        {
            get { return this.cornerRadius; }
            set
            {
                if (value != this.cornerRadius)
                {
                    this.cornerRadius = value;
                    RaisePropertyChanged("CornerRadius");
                    ShapeElementDefaults.CornerRadius = value;
                    InvalidateVisual();
                    HasChanged = true;
                    RaiseOnHasChanged("CornerRadius");
                }
            }
        }

        public bool IsFilled
        {
            get { return isFilled; }
            set
            {
                // Unlike the other setters, this has no equality check and no default update, so
                // every assignment, even of the same value, redraws and marks the element changed.
                isFilled = value;
                RaisePropertyChanged("IsFilled");
                InvalidateVisual();
                HasChanged = true;
                RaiseOnHasChanged("IsFilled");
            }
        }

        /// <summary>
        /// Read only when drawing a line.
        /// </summary>
        public FillDirectionType LineDirection
        {
            get { return this.lineDirection; }
            set
            {
                if (value != this.lineDirection)
                {
                    this.lineDirection = value;
                    RaisePropertyChanged("LineDirection");
                    ShapeElementDefaults.LineDirection = value;
                    InvalidateVisual();
                    HasChanged = true;
                    RaiseOnHasChanged("LineDirection");
                }
            }
        }

        /// <summary>
        /// Stroke width for every shape. It also sets the inset in RenderShape and the value of
        /// MinimumSize, and, unlike most style properties, it is not copied into
        /// ShapeElementDefaults.
        /// </summary>
        public int LineThickness
        {
            get { return this.lineThickness; }
            set
            {
                if (value != this.lineThickness)
                {
                    this.lineThickness = value;
                    RaisePropertyChanged("LineThickness");
                    InvalidateVisual();
                    HasChanged = true;
                    RaiseOnHasChanged("LineThickness");
                }
            }
        }

        /// <summary>
        /// Alpha as a percentage from 0 to 100. The getter rounds: alpha 128 gives 50.2, so 50. The
        /// setter truncates: 50 gives 2.55 * 50 = 127.5, stored as 127, which reads back as 50.
        /// Because of that round trip, the comparison below stops the same percentage from being
        /// applied again. A value of 100 gives 255.
        /// </summary>
        public int Opaqueness
        {
            get { return (int) Math.Round(colour.A * 100d / 255d); }
            set
            {
                if (value != this.Opaqueness)
                {
                    // Going through Colour raises the Colour notifications and the changed event,
                    // and stores the new alpha as part of the default colour.
                    Colour = Color.FromArgb((byte)(2.55 * value), colour.R, colour.G, colour.B);
                    RaisePropertyChanged("Opaqueness");
                    InvalidateVisual();
                    HasChanged = true;
                }
            }
        }

        public ShapeType Shape
        {
            get { return shape; }
            set
            {
                if (value != shape)
                {
                    shape = value;
                    RaisePropertyChanged("Shape");
                    ShapeElementDefaults.Shape = value;
                    InvalidateVisual();
                    HasChanged = true;
                    RaiseOnHasChanged("Shape");
                }
            }
        }

        protected override bool CanSelectBackgroundImage
        {
            get
            {
                return false;
            }
        }

        public override bool IsOkToSave
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Draws at the element's own origin. Thumbnails reuse the same drawing with an offset.
        /// </summary>
        protected override void OnRender(DrawingContext drawingContext)
        {
            this.RenderShape(drawingContext);
        }

        /// <summary>
        /// The shape is drawn shifted by location, but the reported size is the layout Width and
        /// Height, while the drawing itself uses ActualWidth and ActualHeight.
        /// </summary>
        protected internal override void GetThumbnailImage(DrawingContext ctx, bool addDynamicLayer, out double width, out double height, Point location = default(Point))
        {
            this.RenderShape(ctx, location);

            width = this.Width;
            height = this.Height;
        }

        protected internal override string GetUniqueSaveName(List<Element> elements = null)
        {
            // Passes the shared Count by ref so the base overload can read and advance the
            // sequence used by every shape element.
            return GetUniqueSaveName("Shape_", ref Count, elements);
        }

        /// <summary>
        /// Loads a full style plus position and an optional size. Dispatcher.Invoke runs the
        /// assignments on the UI thread and waits, so ClearHasChanged runs only afterwards and
        /// discards the changed flag the setters raised. Because the values go through the setters,
        /// they also refresh ShapeElementDefaults.
        /// </summary>
        internal void Initialise(Point location, string backgroundImage, XAttribute group, ShapeType shape, Color colour, AngleOfRotationType angleOfRotation, int lineThickness, FillDirectionType direction, bool isFilled, int cornerRadius, Size? size = null)
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                this.Shape = shape;
                this.Colour = colour;
                this.AngleOfRotation = angleOfRotation;
                this.LineThickness = lineThickness;
                this.LineDirection = direction;
                this.IsFilled = isFilled;
                this.CornerRadius = cornerRadius;

                LoadDefaultProperties(location, backgroundImage, true, "", group, null, size);
                // The Colour setter does not announce these derived properties, so bindings to
                // them are refreshed here.
                RaisePropertyChanged("ColourRgb");
                RaisePropertyChanged("Opaqueness");
            });
            ClearHasChanged();
        }
      
        /// <summary>
        /// Duplicates another shape element at newLocation. The style goes through the full
        /// Initialise with no background image or group, then the source's Width and Height are
        /// copied on the UI thread.
        /// </summary>
        internal void Initialise(Point newLocation, ShapeElement shapeElement)
        {
            this.Initialise(newLocation, "", null, shapeElement.Shape, shapeElement.Colour, shapeElement.AngleOfRotation, shapeElement.LineThickness, shapeElement.LineDirection, shapeElement.IsFilled, shapeElement.CornerRadius);

            Application.Current.Dispatcher.Invoke(() =>
            {
                Width = shapeElement.Width;
                Height = shapeElement.Height;
            });

            // Cleared again after the size copy so the duplicate starts with no pending changes.
            ClearHasChanged();
        }

        /// <summary>
        /// The same brush fills, only when isFilled, and strokes. A WPF pen is centred on its
        /// outline, so each geometry is pulled in by half the thickness to keep the stroke inside
        /// ActualWidth by ActualHeight. LineThickness / 2 is integer division, so a thickness of 5
        /// insets by 2.
        /// </summary>
        private void RenderShape(DrawingContext drawingContext, Point location = new Point())
        {
            var fillColor = new SolidColorBrush(Colour);

            switch (this.shape)
            {
                case ShapeType.Ellipse:
                    // Example: 100 by 60 with thickness 4 is centred at (50, 30) with radii 48 and
                    // 28. Each radius plus half the stroke reaches the bounds.
                    drawingContext.DrawEllipse(isFilled ? fillColor : null,
                        new Pen(fillColor, LineThickness),
                        new Point(location.X + ActualWidth / 2d, location.Y + ActualHeight / 2d),
                        ActualWidth / 2d - LineThickness / 2,
                        ActualHeight / 2d - LineThickness / 2);
                    break;

                case ShapeType.Line:

                    var pointStart = new Point();
                    var pointEnd = new Point();
                    // LeftToRight runs from the top-left towards the bottom-right; RightToLeft
                    // runs from the top-right towards the bottom-left.
                    if (lineDirection == FillDirectionType.LeftToRight)
                    {
                        pointStart = new Point(LineThickness / 2, LineThickness / 2);

                        // A width equal to the thickness, the line's minimum, makes the line
                        // vertical; a height equal to it makes the line horizontal. Example:
                        // thickness 4 on 100 by 4 runs from (2, 2) to (98, 2). If both sides equal
                        // the thickness, start and end coincide.
                        if (ActualWidth == LineThickness)
                        {
                            pointEnd.X = pointStart.X;
                        }
                        else
                        {
                            pointEnd.X = ActualWidth - LineThickness / 2;
                        }

                        if (ActualHeight == LineThickness)
                        {
                            pointEnd.Y = pointStart.Y;
                        }
                        else
                        {
                            pointEnd.Y = ActualHeight - LineThickness / 2;
                        }
                    }
                    else
                    {
                        pointStart = new Point(this.ActualWidth - LineThickness / 2, LineThickness / 2);

                        if (ActualWidth == LineThickness)
                        {
                            pointEnd.X = pointStart.X;
                        }
                        else
                        {
                            pointEnd.X = LineThickness / 2;
                        }

                        if (ActualHeight == LineThickness)
                        {
                            pointEnd.Y = pointStart.Y;
                        }
                        else
                        {
                            pointEnd.Y = ActualHeight - LineThickness / 2;
                        }

                    }
                    // Start and end are relative to the element, so location is added only at this
                    // point.
                    drawingContext.DrawLine(new Pen(fillColor, LineThickness), new Point(location.X + pointStart.X, location.Y + pointStart.Y), new Point(location.X + pointEnd.X, location.Y + pointEnd.Y));
                    break;

                case ShapeType.Rectangle:
                    // Both corner radii are CornerRadius times 10, so 2 gives 20. The rectangle
                    // shrinks by a full thickness on each axis. Rect rejects a negative size,
                    // which would arise if either actual dimension were below LineThickness.
                    drawingContext.DrawRoundedRectangle(isFilled ? fillColor : null,
                        new Pen(fillColor, LineThickness),
                        new Rect(location.X + LineThickness / 2, location.Y + LineThickness / 2, ActualWidth - LineThickness, ActualHeight - LineThickness),
                        CornerRadius * 10, CornerRadius * 10);
                    break;

                case ShapeType.Semicircle:
                    // Semicircle and triangle geometry is built from this element and the offset,
                    // and both depend on AngleOfRotation.
                    drawingContext.DrawGeometry(isFilled ? fillColor : null,
                        new Pen(fillColor, LineThickness),
                        GetSemiCircleGeometry(this, location));
                    break;

                case ShapeType.Triangle:
                    drawingContext.DrawGeometry(isFilled ? fillColor : null,
                        new Pen(fillColor, LineThickness),
                        GetTriangleGeometry(this, location));
                    break;
            }
        }

        /// <summary>
        /// Builds one closed figure from a start point and one arc to the other end of the straight
        /// edge; closing the figure runs back along that edge. The rotation picks the edge: bottom
        /// for 0, left for 90, top for 180 and right for 270 degrees. The arc radii are half the
        /// edge length and the full depth across the element, each less the stroke, so the arc
        /// spans the whole edge.
        /// </summary>
        private static Geometry GetSemiCircleGeometry(ShapeElement shape, Point location)
        {
            PathGeometry pathGeometry = new PathGeometry();

            PathFigure pathFigure = new PathFigure();
            pathFigure.IsClosed = true;

            pathGeometry.Figures.Add(pathFigure);
            switch (shape.angleOfRotation)
            {
                case AngleOfRotationType.ZeroDegrees:
                    pathFigure.StartPoint = new Point(location.X + shape.LineThickness / 2, location.Y + shape.ActualHeight - shape.LineThickness / 2);
                    // Example: 100 by 50 with thickness 4 arcs from (2, 48) to (98, 48) with radii
                    // 48 and 46.
                    pathFigure.Segments.Add(new ArcSegment(new Point(location.X + shape.ActualWidth - shape.LineThickness / 2, location.Y + shape.ActualHeight - shape.LineThickness / 2), new Size(shape.ActualWidth / 2d - shape.LineThickness / 2, shape.ActualHeight - shape.LineThickness), 0, false, SweepDirection.Counterclockwise, true));
                    break;
                case AngleOfRotationType.NinetyDegrees:
                    pathFigure.StartPoint = new Point(location.X + shape.LineThickness / 2, location.Y + shape.LineThickness / 2);
                    pathFigure.Segments.Add(new ArcSegment(new Point(location.X + shape.LineThickness / 2, location.Y + shape.ActualHeight - shape.LineThickness / 2), new Size(shape.ActualWidth - shape.LineThickness, shape.ActualHeight / 2d - shape.LineThickness / 2), 0, false, SweepDirection.Counterclockwise, true));
                    break;
                case AngleOfRotationType.OneHundredAndEightyDegrees:
                    pathFigure.StartPoint = new Point(location.X + shape.ActualWidth - shape.LineThickness / 2, location.Y + shape.LineThickness / 2);
                    pathFigure.Segments.Add(new ArcSegment(new Point(location.X + shape.LineThickness / 2, location.Y + shape.LineThickness / 2), new Size(shape.ActualWidth / 2d - shape.LineThickness / 2, shape.ActualHeight - shape.LineThickness), 0, false, SweepDirection.Counterclockwise, true));
                    break;
                case AngleOfRotationType.TwoHundredAndSeventyDegrees:
                    pathFigure.StartPoint = new Point(location.X + shape.ActualWidth - shape.LineThickness / 2, location.Y + shape.ActualHeight - shape.LineThickness / 2);
                    pathFigure.Segments.Add(new ArcSegment(new Point(location.X + shape.ActualWidth - shape.LineThickness / 2, location.Y + shape.LineThickness / 2), new Size(shape.ActualWidth - shape.LineThickness, shape.ActualHeight / 2d - shape.LineThickness / 2), 0, false, SweepDirection.Counterclockwise, true));
                    break;
            }
            return pathGeometry;
        }

        /// <summary>
        /// Draw a triangular shape.
        /// </summary>
        private static Geometry GetTriangleGeometry(ShapeElement shape, Point location)
        {
            Point point1 = new Point();
            Point point2 = new Point();
            Point point3 = new Point();

            // Points are relative to the element. The apex sits at the middle of one side and the
            // base lies along the opposite side: apex at the top for 0, right for 90, bottom for
            // 180 and left for 270 degrees. Example: 100 by 80 with thickness 4 at 0 degrees gives
            // (2, 78), (50, 2) and (98, 78).
            switch (shape.angleOfRotation)
            {
                case AngleOfRotationType.ZeroDegrees:
                    point1 = new Point(shape.LineThickness / 2, shape.ActualHeight - shape.LineThickness / 2);
                    point2 = new Point(shape.ActualWidth / 2d, shape.LineThickness / 2);
                    point3 = new Point(shape.ActualWidth - shape.LineThickness / 2, shape.ActualHeight - shape.LineThickness / 2);
                    break;
                case AngleOfRotationType.NinetyDegrees:
                    point1 = new Point(shape.LineThickness / 2, shape.LineThickness / 2);
                    point2 = new Point(shape.ActualWidth - shape.LineThickness / 2, shape.ActualHeight / 2d);
                    point3 = new Point(shape.LineThickness / 2, shape.ActualHeight - shape.LineThickness / 2);
                    break;
                case AngleOfRotationType.OneHundredAndEightyDegrees:
                    point1 = new Point(shape.LineThickness / 2, shape.LineThickness / 2);
                    point2 = new Point(shape.ActualWidth / 2d, shape.ActualHeight - shape.LineThickness / 2);
                    point3 = new Point(shape.ActualWidth - shape.LineThickness / 2, shape.LineThickness / 2);
                    break;
                case AngleOfRotationType.TwoHundredAndSeventyDegrees:
                    point1 = new Point(shape.ActualWidth - shape.LineThickness / 2, shape.LineThickness / 2);
                    point2 = new Point(shape.LineThickness / 2, shape.ActualHeight / 2d);
                    point3 = new Point(shape.ActualWidth - shape.LineThickness / 2, shape.ActualHeight - shape.LineThickness / 2);
                    break;

            }

            //Construct a Geometry to hold the triangle.
            StreamGeometry triangleGeometry = new StreamGeometry();

            using (StreamGeometryContext context = triangleGeometry.Open())
            {
                //Pass the points in the correct order.
                context.BeginFigure(new Point(location.X + point1.X, location.Y + point1.Y), true /* is filled */, true /* is closed */);
                // The figure already starts at point1, so the first entry adds a zero-length
                // segment. Closing the figure adds the last edge from point3 back to point1.
                var points = new PointCollection() {
                    new Point(location.X + point1.X, location.Y + point1.Y),
                    new Point(location.X + point2.X, location.Y + point2.Y),
                    new Point(location.X + point3.X, location.Y + point3.Y)
                };
                context.PolyLineTo(points, true /* is stroked */, true /* is smoothed */);
            }

            return triangleGeometry;
        }
    }
}
