using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;

namespace ZenveTec
{
    /// <summary>
    /// Dynamic adorner.
    /// </summary>
    public class DynamicAdorner : Adorner
    {
        /// <summary>
        /// Elements that can be moved now.
        /// </summary>
        private static Dictionary<FrameworkElement, Point> ElementsThatCanBeMovedNow = new Dictionary<FrameworkElement, Point>();

        #region Constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="ZenveTec.DynamicAdorner"/> class.
        /// </summary>
        /// <param name="element">Parent element on which adorner will be displayed.</param>
        internal DynamicAdorner(UIElement element)
            : base(element)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ZenveTec.DynamicAdorner"/> class.
        /// </summary>
        /// <param name="element">Parent element</param>
        /// <param name="child">Child element to show on parent.</param>
        /// <param name="horizontalAlignment">Horizontal pixel alignment.</param>
        /// <param name="verticalAlignment">Vertical pixel alignment.</param>
        internal DynamicAdorner(UIElement element, Element child, uint horizontalAlignment = 1, uint verticalAlignment = 1)
            : base(element)
        {
            // Layout, drawing and the mouse handlers all read Child, so a null child is rejected
            // here rather than failing later during measure or arrange.
            if (child == null)
            {
                throw new ArgumentNullException("child");
            }

            Child = child;
            // VisualChildrenCount always reports one child and GetVisualChild returns Child, so
            // the child must be registered here for WPF to render and hit-test it.
            AddVisualChild(Child);
            HorizontalPixelAlignment = horizontalAlignment;
            VerticalPixelAlignment = verticalAlignment;

            // Moveable children get the drag handlers. Other children only raise Location changes,
            // which redraw the adorner.
            if (child.IsMoveable)
            {
                Child.PreviewMouseDown += new MouseButtonEventHandler(ChildPreviewMouseDown);
                Child.PreviewMouseUp += new MouseButtonEventHandler(ChildPreviewMouseUp);
                Child.PreviewMouseMove += new MouseEventHandler(ChildPreviewMouseMove);
            }
            else
            {
                child.PropertyChanged += new PropertyChangedEventHandler(ChildPropertyChanged);
            }
        }
        #endregion

        #region Virtual Method Overrides
        /// <summary>
        /// Gets the number of children for the Visual object.
        /// </summary>
        protected override int VisualChildrenCount
        {
            get
            {
                // The adorner hosts exactly one visual, the child passed to the constructor.
                return 1;
            }
        }
        #endregion

        #region Properties
        /// <summary>
        /// Gets child element.
        /// </summary>
        internal Element Child
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets or sets horizontal pixel alignment.
        /// </summary>
        private uint HorizontalPixelAlignment
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets vertical pixel alignment.
        /// </summary>
        private uint VerticalPixelAlignment
        {
            get;
            set;
        }

        #endregion

        #region Method
        /// <summary>
        /// Removes the child. Need to call from main thread.
        /// This should be called when adorner's parent is removed (which will be on main thread)
        /// </summary>
        public void RemoveChild()
        {
            // All four handlers are detached whichever set the constructor attached. Fresh
            // delegate instances still match the added ones, because delegates compare by target
            // and method. Child is cleared last because each removal reads it.
            RemoveVisualChild(Child);
            Child.PreviewMouseDown -= new MouseButtonEventHandler(ChildPreviewMouseDown);
            Child.PreviewMouseUp -= new MouseButtonEventHandler(ChildPreviewMouseUp);
            Child.PreviewMouseMove -= new MouseEventHandler(ChildPreviewMouseMove);
            Child.PropertyChanged -= new PropertyChangedEventHandler(ChildPropertyChanged);
            Child = null;
        }

        /// <summary>
        /// When overridden in a derived class, positions child elements and determines a size for a <see cref="T:System.Windows.FrameworkElement"/> derived class.
        /// </summary>
        /// <returns>
        /// The actual size that is used after the element is arranged in layout.
        /// </returns>
        /// <param name="finalSize">The final area within the parent that this object should use to arrange itself and its children.</param>
        protected override Size ArrangeOverride(Size finalSize)
        {
            // Child is null after RemoveChild, and layout then falls back to the offered size.
            if (Child != null)
            {
                // The child is placed at its own Location, and the adorner reports the child's
                // actual size rather than finalSize.
                Child.Arrange(new Rect(Child.Location, finalSize));
                return new Size(Child.ActualWidth, Child.ActualHeight);
            }

            return finalSize;
        }

        /// <summary>
        /// Overrides <see cref="M:System.Windows.Media.Visual.GetVisualChild(System.Int32)" />, and returns a child at the specified index from a collection of child elements.
        /// </summary>
        /// <param name="index">The zero-based index of the requested child element in the collection.</param>
        /// <returns>
        /// The requested child element.
        /// </returns>
        protected override Visual GetVisualChild(int index)
        {
            // Index 0 is the only valid index, matching VisualChildrenCount.
            if (index != 0)
            {
                throw new ArgumentOutOfRangeException();
            }

            return Child;
        }

        /// <summary>
        /// When overridden in a derived class, measures the size in layout required for child elements and determines a size for the <see cref="T:System.Windows.FrameworkElement"/>-derived class.
        /// </summary>
        /// <returns>
        /// The size that this element determines it needs during layout, based on its calculations of child element sizes.
        /// </returns>
        /// <param name="constraint">An upper limit <see cref="T:System.Windows.Size"/> that should not be exceeded.</param>
        protected override Size MeasureOverride(Size constraint)
        {
            if (Child != null)
            {
                // A child with zero width or height is measured against the adorned element's size
                // instead, for example 1280×720 rather than the incoming constraint. The adorned
                // element must be an Element for these casts.
                if (Child.Size.Width == 0 || Child.Size.Height == 0)
                {
                    constraint.Width = ((Element)AdornedElement).Size.Width;
                    constraint.Height = ((Element)AdornedElement).Size.Height;
                }

                Child.Measure(constraint);
                return Child.DesiredSize;
            }

            return constraint;
        }

        /// <summary>
        /// Occurs when child preview mouse down.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">Event args <see cref="System.Windows.Input.MouseButtonEventArgs"/> instance containing the event data.</param>
        private void ChildPreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // A drag starts only on a selected child, and only once until mouse-up, so Add never
            // meets a duplicate key. The stored point is the grab offset inside the child. The
            // dictionary is static, so it holds drags for every adorner. Capture keeps move and up
            // events on the child when the pointer leaves it.
            if (Child.IsSelected && !ElementsThatCanBeMovedNow.ContainsKey(Child))
            {
                ElementsThatCanBeMovedNow.Add(Child, e.GetPosition(Child));
                Mouse.Capture(Child);
            }
        }

        /// <summary>
        /// Occurs when mouse move on child.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">Event args <see cref="System.Windows.Input.MouseEventArgs"/> instance containing the event data.</param>
        private void ChildPreviewMouseMove(object sender, MouseEventArgs e)
        {
            // Only children registered by mouse-down are dragged.
            if (ElementsThatCanBeMovedNow.ContainsKey(Child))
            {
                Point start = ElementsThatCanBeMovedNow[Child];
                Point point = e.GetPosition(AdornedElement);
                // Both positions are truncated to whole pixels before subtracting. For example, a
                // pointer at 105.7 with a grab offset of 10.2 gives 105 - 10 = 95.
                point.X = (int)point.X - (int)start.X;
                point.Y = (int)point.Y - (int)start.Y;

                // MaxMinLocationOffset lets the child overhang each edge by that amount. With an
                // offset of 20, X is never below -20.
                if (point.X < -Child.MaxMinLocationOffset.X)
                {
                    point.X = -Child.MaxMinLocationOffset.X;
                }

                if (point.Y < -Child.MaxMinLocationOffset.Y)
                {
                    point.Y = -Child.MaxMinLocationOffset.Y;
                }

                // The right edge may reach the adorned width plus the offset. With a width of
                // 1280, an offset of 20 and a 200-wide child, X is at most 1100.
                if ((point.X + Child.ActualWidth) > (((Element)AdornedElement).Size.Width + Child.MaxMinLocationOffset.X))
                {
                    point.X = (int)((Element)AdornedElement).Size.Width + (int)Child.MaxMinLocationOffset.X - (int)Child.ActualWidth;
                }

                if ((point.Y + Child.ActualHeight) > (((Element)AdornedElement).Size.Height + Child.MaxMinLocationOffset.Y))
                {
                    point.Y = (int)((Element)AdornedElement).Size.Height + (int)Child.MaxMinLocationOffset.Y - (int)Child.ActualHeight;
                }

                // Snaps to a multiple of the alignment toward zero. With alignment 8, X = 95
                // becomes 88 and X = -13 becomes -8, because the remainder keeps the sign. An
                // alignment of 1 leaves the value unchanged, and 0 gives a NaN remainder.
                Child.SetLocation(new Point(point.X - (point.X % HorizontalPixelAlignment), point.Y - (point.Y % VerticalPixelAlignment)));
                InvalidateVisual();
            }
        }

        /// <summary>
        /// Occurs when child preview mouse up.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">Event args <see cref="System.Windows.Input.MouseButtonEventArgs"/> instance containing the event data.</param>
        private void ChildPreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            // Ends only this child's drag and releases the capture taken on mouse-down.
            if (ElementsThatCanBeMovedNow.ContainsKey(Child))
            {
                ElementsThatCanBeMovedNow.Remove(Child);
                Mouse.Capture(null);
            }
        }

        /// <summary>
        /// Occurs when a child property changes.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">Event args <see cref="System.ComponentModel.PropertyChangedEventArgs"/> instance containing the event data.</param>
        private void ChildPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Non-moveable children are moved by setting Location elsewhere, and this keeps the
            // adorner drawn in step.
            if (string.Equals(e.PropertyName, "Location"))
            {
                InvalidateVisual();
            }
        }
        #endregion
    }
}
