using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using ZenveTec.Properties;
using ZenveTec.Settings;

namespace ZenveTec
{
    /// <summary>
    /// Interaction logic for RangeChildElementControl.xaml
    /// </summary>
    public partial class RangeChildElementControl
    {
        private bool _canResize;

        #region Properties

        /// <summary>
        /// Determines whether this instance [can select background image].
        /// </summary>
        /// <value><c>true</c> if this instance [can select background image]; otherwise, <c>false</c>.</value>
        protected override bool CanSelectBackgroundImage => ((RangeElement)ParentElement.Target).SelectedRange.DisplayType == RangeDisplayType.Image;

        /// <summary>
        /// Gets a value indicating whether this instance can resize.
        /// </summary>
        /// <value><c>true</c> if this instance can resize; otherwise, <c>false</c>.</value>
        internal override bool CanResize => _canResize;

        /// <summary>
        /// Gets or sets a value indicating whether this is parent element, e.g. PictureInPictureElement, SchematicElement
        /// </summary>
        /// <value><c>true</c> if this instance is parent element; otherwise, <c>false</c>.</value>
        protected internal override bool IsParentElement => false;

        #endregion Properties

        #region Internal Properties

        /// <summary>
        /// Maintains the original default image size
        /// </summary>
        protected internal override Size? OriginalSize
        {
            // Always reflects the parent's currently selected range. Assignments are ignored.
            get => ((RangeElement)ParentElement.Target).SelectedRange.OriginalSize;
            set { }
        }

        /// <summary>
        /// An image can be no larger than the parent range element.
        /// </summary>
        protected internal override Size MaximumImageSize => ((RangeElement)ParentElement.Target).Size;

        #endregion Internal Properties

        #region Public Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="RangeChildElementControl"/> class.
        /// </summary>
        public RangeChildElementControl(RangeElement parent)
            : base(ElementType.None)
        {
            ParentElement = new WeakReference(parent);
            // Resizing is allowed only while the selected range exists and shows a picture.
            _canResize = ((RangeElement)ParentElement.Target).SelectedRange != null && ((RangeElement)ParentElement.Target).SelectedRange.DisplayType == RangeDisplayType.Image;
            InitializeComponent();
        }

        #endregion Public Constructors

        #region Internal Methods

        /// <summary>
        /// Sets a value determining whether this instance is canresize.
        /// </summary>
        /// <param name="value">if set to <c>true</c> [value].</param>
        internal void SetCanResize(bool value)
        {
            if (value != _canResize)
            {
                _canResize = value;
                RaisePropertyChanged("CanResize");
            }
        }

        /// <summary>
        /// Handles the <see cref="KeyDown"/> event for this instance <see cref="Element"/>
        /// </summary>
        /// <param name="sender">The object where the event handler is attached</param>
        /// <param name="e">The event data</param>
        /// <remarks>This method handles movement of this <see cref="Element"/> in the direction of the aroow keys, and deletion by the delete key</remarks>
        protected internal override void OnKeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
            case Key.Left:
            case Key.Right:
            case Key.Up:
            case Key.Down:
                if (Move(e.Key))
                {
                    ((RangeElement)ParentElement.Target).DynamicLayerAdorner.InvalidateVisual();
                }
                e.Handled = true;
                break;

            case Key.Back:
            case Key.Delete:
                // Removes the selected range when allowed. When only one range remains, the whole
                // element is deleted instead.
                if (((RangeElement)ParentElement.Target).RemoveRange.CanExecute(null))
                {
                    ((RangeElement)ParentElement.Target).RemoveRange.Execute(null);
                }
                else if (((RangeElement)ParentElement.Target).AvailableRanges.Count == 1 && ((RangeElement)ParentElement.Target).DeleteElement.CanExecute(null))
                {
                    ((RangeElement)ParentElement.Target).DeleteElement.Execute(null);
                }
                e.Handled = true;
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
            // Drawing is delegated to the parent, which renders the selected range's content.
            RangeElement.RenderDynamicChild((RangeElement)ParentElement.Target, drawingContext);
        }

        #endregion Internal Methods
    }
}
