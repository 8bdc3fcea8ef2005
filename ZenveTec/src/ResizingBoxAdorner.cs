/*
 * Draws a dashed border around an Element and, for resizable non-group elements, adds one
 * bottom-right Thumb whose drags resize that element. Each drag delta goes through
 * HandleBottomRight, which first sets maximum sizes with EnforceSize, then picks minimums and
 * passes the proposed size to SetWidthAndHeight. That static method clamps against child, parent,
 * canvas, maximum and minimum sizes and aspect ratio, then writes rounded Width and Height on the
 * dispatcher. Pressing the thumb calls SaveOldSize and releasing it calls CheckForSizeChanged, so
 * those two calls bracket each drag. All instances share one canvas, read from application
 * resources.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using ZenveTec.Settings;

namespace ZenveTec
{
    public class ResizingBoxAdorner : Adorner
    {
        #region Private Fields

        private readonly Brush Brush;
        private readonly DashStyle PenDashStyle;
        private readonly double Offset;
        private readonly int PenThickness;
        /// <summary>
        /// Read from Application.Current.Resources when the type is first used, so the
        /// "SceneCanvas" resource must already exist by then.
        /// </summary>
        private static SceneCanvas SceneCanvas = (SceneCanvas)Application.Current.Resources["SceneCanvas"];
        /// <summary>
        /// Stays null for group adorners and for elements that cannot resize, and every
        /// thumb-related method checks for that.
        /// </summary>
        private Thumb BottomRight;

        #endregion Private Fields

        #region Destructor - Finalizer

        /// <summary>
        /// Only detaches the two preview mouse handlers, and only if a thumb was built.
        /// </summary>
        ~ResizingBoxAdorner()
        {
            DestroyAdornerCorner(ref BottomRight);
        }

        #endregion Destructor - Finalizer

        #region Constructor

        /// <summary>
        /// Group adorners get a 2-unit dashed border drawn 2 units outside the element, with no
        /// thumb. Other adorners get a 1-unit dashed border on the element's edge.
        /// </summary>
        internal ResizingBoxAdorner(Element element, WeakReference parent, Brush brush, Action<Point> setLocation, bool isGroupAdorner = false) : base(element)
        {
            // Must exist before BuildAdornerCorner runs, because the thumb is added to this
            // collection.
            VisualChildren = new VisualCollection(this);
            Brush = brush;
            ParentElement = parent;
            Offset = 0;

            SnapsToDevicePixels = true;
            if (!isGroupAdorner)
            {
                PenDashStyle = DashStyles.Dash;
                PenThickness = 1;
                if (element.CanResize)
                {
                    // Switches the visual-child overrides from the base adorner to VisualChildren,
                    // so the thumb is rendered and hit-tested.
                    CanResize = true;

                    BuildAdornerCorner(ref BottomRight, Cursors.SizeNWSE, element.ElementType);
                    if (BottomRight != null)
                    {
                        BottomRight.DragDelta += new DragDeltaEventHandler(HandleBottomRight);
                    }
                }

                if (setLocation != null)
                {
                    SetLocation = setLocation;
                    // Position is taken from the Canvas.Left and Canvas.Top attached properties at
                    // construction time.
                    Location = new Point(Canvas.GetLeft(element), Canvas.GetTop(element));
                }
            }
            else
            {
                PenDashStyle = DashStyles.Dash;
                Offset = 2;
                PenThickness = 2;
            }
        }

        #endregion Constructor

        #region Private Properties

        private bool CanResize { get; set; }

        private Point Location { get; set; }

        private WeakReference ParentElement { get; set; }

        private Action<Point> SetLocation { get; set; }

        private VisualCollection VisualChildren { get; set; }

        #endregion Private Properties

        #region Public Methods

        /// <summary>
        /// Requested sizes are clamped in a fixed order, each step able to undo the previous one:
        /// grow to fit the child, shrink to fit the parent, apply maximum sizes, apply canvas
        /// bounds and minimums, optionally rescale to the original aspect ratio, then align PiP
        /// sizes. Example with aspect ratio kept: original 200x100 and request 300x120 give scale
        /// min(1.5, 1.2) = 1.2, so the result is 240x120.
        /// </summary>
        internal static void SetWidthAndHeight(Element element, double newWidth, double newHeight, bool temporarySizeChanged = false)
        {
            // Compared against the unclamped request, before any adjustment below changes newWidth
            // or newHeight.
            bool oldWidthNewWidthIdentical = element.ActualWidth == newWidth;
            bool oldHeightNewHeightIdentical = element.ActualHeight == newHeight;

            var maxWidth = SceneCanvas.CanvasSize.Width - element.Location.X;
            var maxHeight = SceneCanvas.CanvasSize.Height - element.Location.Y;
            var minWidth = element.MinimumSize.Width;
            var minHeight = element.MinimumSize.Height;

            if (element.ChildElement != null)
            {
                // Keeps at least 5 units between the child's far edges and this element's edges.
                // Example: a child at X=10 with width 50 forces width 65 or more.
                newWidth = Math.Max(newWidth, element.ChildElement.Location.X + element.ChildElement.ActualWidth + 5);
                newHeight = Math.Max(newHeight, element.ChildElement.Location.Y + element.ChildElement.ActualHeight + 5);
            }

            if (element.ParentElement != null)
            {
                var parentElement = element.ParentElement.Target as Element;
                // A PictureInPictureElement parent does not limit its child's size.
                if ((parentElement != null) && !(parentElement is PictureInPictureElement))
                {
                    newWidth = Math.Min(newWidth, parentElement.ActualWidth - element.Location.X - 5);
                    newHeight = Math.Min(newHeight, parentElement.ActualHeight - element.Location.Y - 5);
                }
            }

            // PiP elements always keep their aspect ratio. A parent element can turn this on
            // later, but only in the branch with no maximum size.
            bool maintainAspectRatio = element.ElementType == ElementType.PiP || (!element.IsParentElement && element.MaintainAspectRatio);

            if (!double.IsNaN(element.MaximumSize.Width) || !double.IsNaN(element.MaximumSize.Height))
            {
                if (element.ElementType == ElementType.PiP)
                {
                    // PiP size is capped at 1280x720 whatever MaximumSize holds.
                    newWidth = Math.Min(newWidth, 1280);
                    newHeight = Math.Min(newHeight, 720);
                }
                else
                {
                    newWidth = Math.Min(newWidth, element.MaximumSize.Width);
                    newHeight = Math.Min(newHeight, element.MaximumSize.Height);
                }
            }
            else if (element.IsParentElement)
            {
                // Only the maximum outputs are used; subtracting the element's position turns them
                // into widths and heights measured from the element's own corner.
                Element.GetMinAndMax(element, new Size(SceneCanvas.CanvasSize.Width, SceneCanvas.CanvasSize.Height), out _, out var maxParentElementWidth, out _, out var maxParentElementHeight);
                newWidth = Math.Min(newWidth, maxParentElementWidth - element.Location.X);
                newHeight = Math.Min(newHeight, maxParentElementHeight - element.Location.Y);

                if (element.MaintainAspectRatio)
                {
                    maintainAspectRatio = true;
                }
            }

            // Minimums are applied after canvas bounds, so a minimum wins when the two conflict.
            newWidth = Math.Min(newWidth, maxWidth);
            newWidth = Math.Max(newWidth, minWidth);
            newHeight = Math.Min(newHeight, maxHeight);
            newHeight = Math.Max(newHeight, minHeight);

            if (maintainAspectRatio)
            {
                double newScale;

                // When both sides changed, or the change is not temporary, the smaller scale is
                // used so both sides fit. Otherwise the scale follows whichever single side
                // changed.
                if ((!oldWidthNewWidthIdentical && !oldHeightNewHeightIdentical) || !temporarySizeChanged)
                {
                    newScale = Math.Min(newWidth / element.OriginalSize.Value.Width, newHeight / element.OriginalSize.Value.Height);
                }
                else if (!oldHeightNewHeightIdentical)
                {
                    newScale = newHeight / element.OriginalSize.Value.Height;
                }
                else
                {
                    newScale = newWidth / element.OriginalSize.Value.Width;
                }

                newWidth = element.OriginalSize.Value.Width * newScale;
                newHeight = element.OriginalSize.Value.Height * newScale;

                // Scaling down can go below a minimum. The larger ratio then meets both minimums.
                // Example: original 200x100 with minimum 40x40 gives scale max(0.2, 0.4) = 0.4, so
                // the result is 80x40.
                if (newWidth < minWidth || newHeight < minHeight)
                {
                    newScale = Math.Max(minWidth / element.OriginalSize.Value.Width, minHeight / element.OriginalSize.Value.Height);

                    newWidth = element.OriginalSize.Value.Width * newScale;
                    newHeight = element.OriginalSize.Value.Height * newScale;
                }

                // The shorter side is raised to at least 10, and the other side follows the
                // original ratio. Example: original 300x100 scaled to 27x9 becomes 30x10.
                if (newWidth < newHeight)
                {
                    if (newWidth < 10)
                    {
                        newWidth = 10;
                        newHeight = element.OriginalSize.Value.Height * newWidth / element.OriginalSize.Value.Width;
                    }
                }
                else
                {
                    if (newHeight < 10)
                    {
                        newHeight = 10;
                        newWidth = element.OriginalSize.Value.Width * newHeight / element.OriginalSize.Value.Height;
                    }
                }
            }

            if (element.ElementType == ElementType.PiP)
            {
                // THe Video renderer only accepts size aligned to the 16 element math
                newWidth = newWidth - (newWidth % 16);
                // Width is rounded down to a multiple of 16 and height to an even number. Example:
                // 645x363 becomes 640x362.
                newHeight = newHeight - (newHeight % 2);
            }

            // Invoke runs synchronously on the UI thread. Adding 0.5 before truncating rounds
            // positive values half up, so 639.5 becomes 640.
            Application.Current.Dispatcher.Invoke(() =>
            {
                element.Width = (int)(newWidth + 0.5);
                element.Height = (int)(newHeight + 0.5);
            });
        }

        #endregion Public Methods

        #region Protected Methods

        protected override System.Windows.Size ArrangeOverride(System.Windows.Size finalSize)
        {
            var adornedElementDesiredWidth = base.AdornedElement.DesiredSize.Width;
            var adornedElementDesiredHeight = base.AdornedElement.DesiredSize.Height;
            var myDesiredWidth = DesiredSize.Width;
            var myDesiredHeight = DesiredSize.Height;

            if (BottomRight != null)
            {
                // The 10x10 thumb is centered within a slot that runs from the adorner's middle to
                // one full size beyond it, which puts its center on the bottom-right corner.
                BottomRight.Arrange(new Rect(finalSize.Width / 2, finalSize.Height / 2, finalSize.Width, finalSize.Height));
            }

            return finalSize;
        }

        protected override Visual GetVisualChild(int index)
        {
            // Without a thumb the base adorner's children are reported; with one, the thumb
            // collection supplies them.
            if (!CanResize)
            {
                return base.GetVisualChild(index);
            }
            else
            {
                return VisualChildren[index];
            }
        }

        protected override int VisualChildrenCount
        {
            get
            {
                if (!CanResize)
                {
                    return base.VisualChildrenCount;
                }
                else
                {
                    return VisualChildren.Count;
                }
            }
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            var borderPen = new Pen(Brush, PenThickness) { DashStyle = PenDashStyle };
            // Offset widens the rectangle on every side, so a group border is 4 units wider and
            // taller than the element.
            drawingContext.DrawRectangle(null, borderPen, new Rect(-Offset, -Offset, ((Element)base.AdornedElement).ActualWidth + 2 * Offset, ((Element)base.AdornedElement).ActualHeight + 2 * Offset));
        }

        #endregion Protected Methods

        #region Private Methods

        /// <summary>
        /// Does nothing if a thumb already exists. Otherwise it builds a 10x10, semi-transparent
        /// thumb with the given cursor and the "ImagesMainColourBrush" resource as background, then
        /// registers it as a visual child.
        /// </summary>
        private void BuildAdornerCorner(ref Thumb cornerThumb, Cursor customizedCursor, ElementType elementType)
        {
            if (cornerThumb != null)
            {
                return;
            }
            cornerThumb = new Thumb
            {
                Cursor = customizedCursor,
                Opacity = 0.8
            };

            cornerThumb.PreviewMouseLeftButtonDown += CornerThumb_PreviewMouseLeftButtonDown;
            cornerThumb.PreviewMouseLeftButtonUp += CornerThumb_PreviewMouseLeftButtonUp;

            cornerThumb.Height = cornerThumb.Width = 10;
            cornerThumb.Background = (SolidColorBrush)Application.Current.Resources["ImagesMainColourBrush"];

            VisualChildren.Add(cornerThumb);
        }

        /// <summary>
        /// Runs when the drag ends, pairing with the SaveOldSize call made on press.
        /// </summary>
        private void CornerThumb_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            ((Element)AdornedElement).CheckForSizeChanged();
        }

        private void CornerThumb_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            ((Element)AdornedElement).SaveOldSize();
        }

        /// <summary>
        /// Only unhooks the mouse handlers; the thumb itself stays in VisualChildren.
        /// </summary>
        private void DestroyAdornerCorner(ref Thumb cornerThumb)
        {
            if (cornerThumb != null)
            {
                cornerThumb.PreviewMouseLeftButtonDown -= CornerThumb_PreviewMouseLeftButtonDown;
                cornerThumb.PreviewMouseLeftButtonUp -= CornerThumb_PreviewMouseLeftButtonUp;
            }
        }

        private void EnforceSize(FrameworkElement adornedElement)
        {
            // An auto (NaN) size is replaced by the desired size; otherwise adding drag deltas to
            // Width or Height would yield NaN.
            if (adornedElement.Width.Equals(double.NaN))
            {
                adornedElement.Width = adornedElement.DesiredSize.Width;
            }

            if (adornedElement.Height.Equals(double.NaN))
            {
                adornedElement.Height = adornedElement.DesiredSize.Height;
            }

            // Starts from the element's current maximums, which are kept only if ParentElement is
            // set but its target is no longer alive.
            var parentSize = new Size(adornedElement.MaxWidth, adornedElement.MaxHeight);
            var thisElement = AdornedElement as Element;
            if (ParentElement != null)
            {
                var parentElement = ParentElement.Target as Element;
                if (parentElement != null)
                {
                    parentSize = new Size(parentElement.ActualWidth, parentElement.ActualHeight);
                    adornedElement.MaxHeight = parentElement.ActualHeight - thisElement.Location.Y;
                    adornedElement.MaxWidth = parentElement.ActualWidth - thisElement.Location.X;
                }
            }
            else
            {
                // Without a parent element, the containing Canvas bounds the element.
                var grid = VisualTreeHelper.GetParent(thisElement) as Canvas;
                parentSize = new Size(grid.ActualWidth, grid.ActualHeight);
            }
            // Limits growth to the parent's far edge. Example: a parent 400 wide with the element
            // at X=150 gives MaxWidth 250.
            adornedElement.MaxHeight = parentSize.Height - thisElement.Location.Y;
            adornedElement.MaxWidth = parentSize.Width - thisElement.Location.X;
        }

        /// <summary>
        /// Each drag step adds the thumb's deltas to the current Width and Height and passes the
        /// result to SetWidthAndHeight with temporarySizeChanged left false.
        /// </summary>
        private void HandleBottomRight(object sender, DragDeltaEventArgs args)
        {
            var cornerThumb = sender as Thumb;
            var adornedElement = AdornedElement as FrameworkElement;

            if (adornedElement == null || cornerThumb == null)
            {
                return;
            }

            var parentElement = adornedElement.Parent as FrameworkElement;
            EnforceSize(adornedElement);

            var adornerElement = AdornedElement as Element;
            if (adornerElement.ElementType == ElementType.Shape)
            {
                // A shape's minimum on each side is the larger of the thumb size and its line
                // thickness.
                var minimumWidth = Math.Max((int)cornerThumb.DesiredSize.Width, ((ShapeElement)AdornedElement).LineThickness);
                var minimumHeight = Math.Max((int)cornerThumb.DesiredSize.Height, ((ShapeElement)AdornedElement).LineThickness);

                // On the side that is becoming the shorter one, the minimum drops to line
                // thickness so a shape can flatten into a thin line. Example: thumb 10, thickness
                // 2, size 50x50, horizontal change -48: width 2 is less than height 50, and 50 is
                // at least 10, so the minimum width becomes 2.
                if (adornedElement.Width + args.HorizontalChange < adornedElement.Height + args.VerticalChange &&
                   (adornedElement.Height + args.VerticalChange >= minimumHeight || adornedElement.Width < minimumWidth))
                {
                    minimumWidth = ((ShapeElement)AdornedElement).LineThickness;
                }
                else if (adornedElement.Height + args.VerticalChange < adornedElement.Width + args.HorizontalChange &&
                        (adornedElement.Width + args.HorizontalChange >= minimumWidth || adornedElement.Height < minimumHeight))
                {
                    minimumHeight = ((ShapeElement)AdornedElement).LineThickness;
                }
                SetWidthAndHeight((Element)AdornedElement, Math.Max(adornedElement.Width + args.HorizontalChange, minimumWidth), Math.Max(adornedElement.Height + args.VerticalChange, minimumHeight));
            }
            else
            {
                    // Other element types cannot shrink below the thumb's own desired size on
                    // either side.
                    var newWidth = adornedElement.Width + args.HorizontalChange;
                    var cornerSize = cornerThumb.DesiredSize;

                    SetWidthAndHeight((Element)AdornedElement, Math.Max(newWidth, cornerSize.Width), Math.Max(adornedElement.Height + args.VerticalChange, cornerSize.Height));
            }
        }

        #endregion Private Methods
    }
}
