using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Racelogic.Core.Win;
using ZenveTec.Settings;

namespace ZenveTec
{
    /// <summary>
    /// Interaction logic for PipCropElement.xaml
    /// </summary>
    public partial class PipCropElement
    {
        #region Properties

        /// <summary>
        /// Determines whether this instance [can select background image].
        /// </summary>
        /// <value><c>true</c> if this instance [can select background image]; otherwise, <c>false</c>.</value>
        protected override bool CanSelectBackgroundImage => false;

        /// <summary>
        /// Gets or sets a value indicating whether this is parent element, e.g. PictureInPictureElement, SchematicElement
        /// </summary>
        /// <value><c>true</c> if this instance is parent element; otherwise, <c>false</c>.</value>
        protected internal override bool IsParentElement => false;

        /// <summary>
        /// Gets or sets a value indicating whether this instance is selected.
        /// </summary>
        /// <value><c>true</c> if this instance is selected; otherwise, <c>false</c>.</value>
        public override bool IsSelected
        {
            get => base.IsSelected;
            set
            {
                // Writes to the base only when the value differs, so an unchanged selection raises
                // no redundant base update.
                if (value != base.IsSelected)
                {
                    base.IsSelected = value;
                }

                // Selecting the crop area also selects its parent picture-in-picture element,
                // unless that parent is already the canvas selection. Deselection leaves the
                // parent unchanged.
                if ((value) 
                 && (((SceneCanvas)Application.Current.Resources["SceneCanvas"]).SelectedElement != (PictureInPictureElement)ParentElement.Target))
                {
                    ((PictureInPictureElement)ParentElement.Target).SelectedElement();
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether maintain aspect ratio of this instance.
        /// </summary>
        /// <value><c>true</c> if image should maintain aspect ratio; otherwise, <c>false</c>.</value>
        public override bool MaintainAspectRatio
        {
            // Reads always return false, so a crop area is never held to an aspect ratio, but
            // writes still reach the base.
            get => false;
            set => base.MaintainAspectRatio = value;
        }

        #endregion Properties

        #region Public Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="PipCropElement"/> class.
        /// </summary>
        /// <param name="parent"><see cref="PictureInPictureElement"/> of this instance</param>
        public PipCropElement(PictureInPictureElement parent)
            : base(ElementType.PiPCrop)
        {
            // The parent is held by a weak reference, so the crop element does not keep the
            // picture-in-picture element alive.
            ParentElement = new WeakReference(parent);
            // Starts at the origin, covering the parent's full width and height, which is an
            // uncropped region.
            SetLocation(new Point(0, 0));
            Width = parent.Width;
            Height = parent.Height;

            InitializeComponent();
        }

        #endregion Public Constructors

        #region Public Methods

        /// <summary>
        /// Overrides the <see cref="Element.ElementLayoutUpdated(object, EventArgs)"/> method to correctly update the dynamic layer
        /// </summary>
        /// <param name="sender">The source of the event</param>
        /// <param name="e">An <see cref="EventArgs"/> that contains the event data</param>
        /// <remarks>This forces the parent aspect ratio control to update correctly</remarks>
        protected override void ElementLayoutUpdated(object sender, EventArgs e)
        {
            base.ElementLayoutUpdated(sender, e);

            var canvas = ((SceneCanvas)Application.Current.Resources["SceneCanvas"]);
            // Setting the selection to null and then back to this element forces a selection
            // change, so the parent aspect ratio control refreshes even though the same element
            // stays selected.
            canvas.SelectedElement = null;
            canvas.SelectedElement = this;
        }

        /// <summary>
        /// Handles the <see cref="KeyDown"/> event for this instance <see cref="Element"/>
        /// </summary>
        /// <param name="sender">The object where the event handler is attached</param>
        /// <param name="e">The event data</param>
        /// <remarks>This method handles movement of this <see cref="Element"/> in the direction of the arrow keys, and confirming / cancelling crop</remarks>
        protected internal override void OnKeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
            case Key.Left:
            case Key.Right:
            case Key.Up:
            case Key.Down:
                // The parent adorner is invalidated only when the move actually changed the
                // position.
                if (Move(e.Key))
                {
                    ((PictureInPictureElement)ParentElement.Target).InvalidateAdorner();
                }
                e.Handled = true;
                break;

            case Key.Back:
            case Key.Escape:
            case Key.Delete:
                ((PictureInPictureElement)ParentElement.Target).CancelCrop.Execute(null);
                e.Handled = true;
                break;

            case Key.Enter:
                ((PictureInPictureElement)ParentElement.Target).CropPip.Execute(null);
                break;

            default:
                base.OnKeyDown(sender, e);
                break;
            }
        }

        /// <summary>
        /// Overrides <see cref="Element.OnRender(DrawingContext)"/> to specify the visual appearance of this <see cref="Element"/>
        /// </summary>
        /// <param name="drawingContext">The drawing instructions for a specific element</param>
        protected override void OnRender(DrawingContext drawingContext)
        {
            // Draws a semi-transparent light-grey overlay (alpha 170 of 255) over the whole crop
            // area.
            SolidColorBrush fillBrush = new SolidColorBrush(Color.FromArgb(170, 211, 211, 211));
            Pen borderPen = new Pen(fillBrush, 1);
            drawingContext.DrawRectangle(fillBrush, borderPen, new Rect(0, 0, ActualWidth, ActualHeight));

            borderPen = null;
            fillBrush = null;
        }

        /// <summary>
        /// Sets the <see cref="Element"/> location and snaps it to even pixels
        /// </summary>
        /// <param name="newLocation">The new location</param>
        /// <remarks>Setting the position to uneven coordinates causes subsequent crops to fail</remarks>
        internal override void SetLocation(Point newLocation)
        {
            // Rounds each coordinate down to an even value, for example 7 becomes 6 and 10 stays
            // 10. For negative values the % operator rounds towards zero, for example -3 becomes
            // -2.
            newLocation = new Point(newLocation.X - (newLocation.X % 2), newLocation.Y - (newLocation.Y % 2));
            base.SetLocation(newLocation);
        }

        #endregion Public Methods
    }
}
