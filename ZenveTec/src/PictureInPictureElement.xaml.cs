namespace ZenveTec
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Documents;
    using System.Windows.Input;
    using System.Windows.Media;
    using CommunityToolkit.Mvvm.Messaging;
    using Racelogic.Core;
    using Racelogic.Core.Win;
    using Racelogic.WPF.Utilities;
    using ZenveTec.Settings;
    using RacelogicCommand = Racelogic.Core.Win.RacelogicCommand;

    /// <summary>
    /// Interaction logic for PictureInPictureElement.xaml.
    /// </summary>
    public partial class PictureInPictureElement : Element, IPictureInPicture, IUndo
    {
        private VideoSettings VideoSettings { get; } = (VideoSettings)((GeneralSettings)(Application.Current.Resources["GeneralSettings"] as GeneralSettings)).Video;

        private bool canResize = true;

        private FramesPerSecondType? framesPerSecond;

        private Rect inputRegion;

        private bool isCropped;

        private bool isCropping;

        private VideoFormatType format = VideoFormatType.Hd1920x1080;

        private ImageFlipOption? imageFlip;

        private Exposure exposure;

        private FieldOfView? fieldOfView;

        private string pipBackground = string.Empty;

        private Size maximumSize;

        /// <summary>
        /// Initializes a new instance of the <see cref="PictureInPictureElement"/> class.
        /// </summary>
        /// <param name="index">PiP Camera Index.</param>
        public PictureInPictureElement(int index)
            : base(ElementType.PiP)
        {
            this.Index = index;
            // Camera 1 takes its format and frame rate from the global settings; other cameras
            // start at 1080P with no frame rate.
            this.format = index == 1 ? this.VideoSettings.Format : VideoFormatType.Hd1920x1080;
            this.framesPerSecond = index == 1 ? this.VideoSettings.FramesPerSecond : this.framesPerSecond;
            this.Pip = Application.Current.Resources["PictureInPictureProperties"] as PictureInPictureProperties;
            // A weak event manager is used so the shared properties object does not keep this
            // element alive.
            PropertyChangedEventManager.AddHandler(this.Pip, this.PictureInPictureElementPropertyChanged, string.Empty);
            this.SceneCanvas = Application.Current.Resources["SceneCanvas"] as SceneCanvas;
            this.Parameter.ParameterSource = ParameterSourceType.None;
            this.IsBackgroundTransparent = true;
            this.CancelCrop = new RacelogicCommand(this.ExecuteCancelCrop, this.CanCancelCrop);
            this.CropPip = new RacelogicCommand(this.ExecuteCropPip, this.CanCropPip);
            // OriginalSize reads IsCropped, which is false at this point, so this is the canvas
            // size. Pip and SceneCanvas must be assigned above before these size calls run.
            this.maximumSize = new Size(this.OriginalSize.Value.Width, this.OriginalSize.Value.Height);
            this.InputRegion = new Rect(this.Location, this.maximumSize);

            // set default sizes
            var defaultSize = PictureInPictureDefaults.GetCameraSize(index, CameraModeType.PictureInPicture, (Application.Current.Resources["SceneCanvas"] as SceneCanvas).CanvasSize);

            this.Width = (int)defaultSize.Width;
            this.Height = (int)defaultSize.Height;

            this.SizeChanged += (s, e) =>
            {
                this.InvalidateVisual();
            };
            this.PropertyChanged += (s, e) =>
            {
                if (string.Equals(e.PropertyName, nameof(this.Location)))
                {
                    // Redraw element based on updated location.
                    this.InvalidateVisual();
                }
            };

            this.SetPiPBackgroundImage = new RacelogicCommand(this.ExecuteSetPiPBackgroundImage, this.CanSetPiPBackgroundImage);
            this.ClearPiPBackgroundImage = new RacelogicCommand(this.ExecuteClearPiPBackgroundImage, this.CanClearPiPBackgroundImage);
            // The HDMI state comes only through the messenger, and the notification is raised by
            // hand because the setter is an auto-property.
            WeakReferenceMessenger.Default.Register<HdmiEnabledMessage>(this, (r, m) =>
            {
                this.HdmiEnabled = m.Value;
                this.RaisePropertyChanged("HdmiEnabled");
            });

            if (index == 1)
            {
                this.VideoSettings.PropertyChanged += (s, e) =>
                {
                    if (string.Equals(e.PropertyName, nameof(this.VideoSettings.FramesPerSecond)))
                    {
                        this.FramesPerSecond = this.VideoSettings.FramesPerSecond;
                    }
                };
            }

            // InitializeComponent runs last so the Visibility binding in XAML reads CameraVisible
            // once Pip and Index are set.
            this.InitializeComponent();
        }

        /// <summary>
        /// Gets the Available Frame Rate collection.
        /// </summary>
        public ObservableCollection<FramesPerSecondType> AvailableFramesPerSecond => this.VideoSettings.AvailableFramesPerSecond;

        /// <summary>
        /// Gets or sets the element's width.
        /// </summary>
        public double CameraWidth
        {
            get
            {
                return this.ActualWidth;
            }

            set
            {
                this.Width = value;
            }
        }

        /// <summary>
        /// Gets or sets the element's height.
        /// </summary>
        public double CameraHeight
        {
            get
            {
                return this.ActualHeight;
            }

            set
            {
                this.Height = value;
            }
        }

        private bool OldCameraVisible { get; set; }

        /// <summary>
        /// Gets a value indicating whether the camera feed is currently visible in the scene.
        /// </summary>
        public bool CameraVisible
        {
            // This getter has side effects. When visibility flips outside scene loading, it either
            // defers a save flag to the next render or raises a change right away. Reading it from
            // bindings and from OnRender is what drives those side effects.
            get
            {
                bool isCameraVisible = this.Pip.IsCameraVisible(this.Index);

                if (this.OldCameraVisible != isCameraVisible)
                {
                    this.OldCameraVisible = isCameraVisible;

                    // While a scene is loading, changes in visibility only update OldCameraVisible
                    // and are not reported as user edits.
                    if (!((SceneCanvas)Application.Current.Resources["SceneCanvas"]).IsLoadingScene)
                    {
                        if (this.OldCameraVisible)
                        {
                            this.SaveChangeRequired = true;
                        }
                        else
                        {
                            this.RaiseOnHasChanged(nameof(this.CameraVisible));
                        }
                    }
                }

                return isCameraVisible;
            }

            // The setter is left empty so the two-way-capable binding has a target; visibility is
            // always derived from Pip.
            set
            {
            }
        }

        /// <summary>
        /// Gets the cancel crop <see cref="ICommand"/>.
        /// </summary>
        public ICommand CancelCrop { get; private set; }

        /// <summary>
        /// Gets a value indicating whether can group.
        /// </summary>
        public override bool CanGroup => false;

        /// <summary>
        /// The undo baselines for field of view, flip and crop are taken here, at the point where
        /// changes count as saved.
        /// </summary>
        internal override void ClearHasChanged()
        {
            this.OldFieldOfView = this.FieldOfView;
            this.OldImageFlip = this.imageFlip;

            this.WasCropped = this.IsCropped;
            base.ClearHasChanged();
        }

        /// <summary>
        /// Gets the crop PiP <see cref="ICommand"/>.
        /// </summary>
        public ICommand CropPip { get; private set; }

        /// <summary>
        /// Gets or sets the HD video format.
        /// </summary>
        public VideoFormatType Format
        {
            get
            {
                return this.format;
            }

            set
            {
                this.format = value;
                this.RaisePropertyChanged(nameof(this.Format));
                this.HasChanged = true;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to use HDMI input.
        /// </summary>
        public bool HdmiEnabled { get; private set; }

        /// <summary>
        /// Gets or sets the frame rate.
        /// </summary>
        public FramesPerSecondType? FramesPerSecond
        {
            get
            {
                return this.framesPerSecond;
            }

            set
            {
                this.framesPerSecond = value;
                this.RaisePropertyChanged(nameof(this.FramesPerSecond));
                this.HasChanged = true;
                // Only camera 1 is kept in sync with the global video settings, in both
                // directions, through the handler registered in the constructor.
                if (this.Index == 1)
                {
                    this.VideoSettings.FramesPerSecond = value;
                }

                // Resets available field of view options based on frame rate. Bit weird but shows to users what is available for them.
                this.RaisePropertyChanged(nameof(this.AvailableFieldOfView));
            }
        }

        /// <summary>
        /// Gets the PiP Camera Index.
        /// </summary>
        public int Index { get; private set; }

        /// <summary>
        /// Gets or sets the pip input region.
        /// </summary>
        public Rect InputRegion
        {
            get
            {
                return this.inputRegion;
            }

            private set
            {
                this.inputRegion = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether used to tell if the user has cropped then uncropped but not saved yet.
        /// </summary>
        public bool WasCropped { get; set; }

        /// <summary>
        /// Gets or sets Old ImageFlip value, used to undo changes before a user saves them.
        /// </summary>
        public ImageFlipOption? OldImageFlip { get; set; }

        /// <summary>
        /// Gets or sets the old field of view value, used to undo changes before a user saves them.
        /// </summary>
        public FieldOfView? OldFieldOfView { get; set; }

        /// <summary>
        /// Gets a value indicating whether is cropped.
        /// </summary>
        public bool IsCropped
        {
            get
            {
                return this.isCropped;
            }

            private set
            {
                if (value != this.isCropped)
                {
                    this.isCropped = value;

                    // Clearing the crop also clears WasCropped and resets maximumSize to the full
                    // canvas, because OriginalSize now returns the canvas size.
                    if (!value)
                    {
                        this.WasCropped = false;
                    }

                    this.RaisePropertyChanged(nameof(this.MaintainAspectRatio));

                    if (!value)
                    {
                        this.maximumSize = new Size(this.OriginalSize.Value.Width, this.OriginalSize.Value.Height);
                    }

                    if (!((SceneCanvas)Application.Current.Resources["SceneCanvas"]).IsLoadingScene)
                    {
                        this.SaveChangeRequired = true;
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether is cropping.
        /// </summary>
        public bool IsCropping
        {
            get
            {
                return this.isCropping;
            }

            set
            {
                if (value != this.isCropping)
                {
                    this.isCropping = value;

                    if (value)
                    {
                        this.AddDynamicLayerAdorner();
                    }
                    else
                    {
                        this.RemoveDynamicLayerAdorner();
                    }

                    this.SetCanResize();
                    this.InvalidateVisual();
                }
            }
        }

        /// <summary>
        /// Gets or sets the image flip option.
        /// </summary>
        public ImageFlipOption? ImageFlip
        {
            get
            {
                return this.imageFlip;
            }

            set
            {
                if (value != this.imageFlip)
                {
                    this.imageFlip = value;

                    // While a scene is loading, the undo baseline follows the loaded value, so
                    // loading does not count as a change that can be undone.
                    if (((SceneCanvas)Application.Current.Resources["SceneCanvas"]).IsLoadingScene)
                    {
                        this.OldImageFlip = value;
                    }

                    this.RaisePropertyChanged(nameof(this.ImageFlip));
                    this.HasChanged = true;
                }
            }
        }

        /// <summary>
        /// Gets or sets the exposure value.
        /// </summary>
        public Exposure Exposure
        {
            get
            {
                return this.exposure;
            }

            set
            {
                if (value != this.exposure)
                {
                    this.exposure = value;
                    this.RaisePropertyChanged(nameof(this.Exposure));
                    this.HasChanged = true;
                }
            }
        }

        /// <summary>
        /// Gets the field of view options based on PiP fps and Camera fps.
        /// </summary>
        public ReadOnlyCollection<FieldOfView> AvailableFieldOfView
        {
            get
            {
                // Wide and Narrow are always offered. Medium is offered at every rate
                // except Sixty, and null counts as not Sixty.
                List<FieldOfView> fovOptions = [ZenveTec.Settings.FieldOfView.Wide, ZenveTec.Settings.FieldOfView.Narrow];

                if (this.FramesPerSecond != FramesPerSecondType.Sixty)
                {
                    fovOptions.Add(ZenveTec.Settings.FieldOfView.Medium);
                }

                // Reading this list also corrects the current field of view: a value no longer
                // offered falls back to Narrow.
                if (this.FieldOfView.HasValue)
                {
                    if (!fovOptions.Contains(this.FieldOfView.Value))
                    {
                        this.FieldOfView = ZenveTec.Settings.FieldOfView.Narrow;
                    }
                }

                return new ReadOnlyCollection<FieldOfView>(fovOptions);
            }
        }

        /// <summary>
        /// Gets or sets the field of view option.
        /// </summary>
        public FieldOfView? FieldOfView
        {
            get
            {
                return this.fieldOfView;
            }

            set
            {
                if (value != this.fieldOfView)
                {
                    this.fieldOfView = value;

                    // Same rule as ImageFlip: a loaded value becomes the undo baseline.
                    if (((SceneCanvas)Application.Current.Resources["SceneCanvas"]).IsLoadingScene)
                    {
                        this.OldFieldOfView = value;
                    }

                    this.RaisePropertyChanged(nameof(this.FieldOfView));
                    this.HasChanged = true;
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether PiP element is okay to save or not. We want to save the element to .vbox, but it should not appear on the layers view panel.
        /// </summary>
        public override bool IsOkToSave => true;

        /// <summary>
        /// Gets or sets a value indicating whether the element is selected.
        /// </summary>
        public override bool IsSelected
        {
            get
            {
                return base.IsSelected;
            }

            set
            {
                base.IsSelected = value;
                if (value)
                {
                    ((ViewProperties)Application.Current.Resources["ViewProperties"]).ActiveView = ViewType.PictureInPicture;
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether the multi-selector should maintain the aspect ratio when resizing.
        /// </summary>
        public override bool MaintainAspectRatio
        {
            get
            {
                // The aspect ratio is always kept; the setter only passes through to the base
                // class.
                return true;
            }

            set
            {
                base.MaintainAspectRatio = value;
            }
        }

        /// <summary>
        /// Gets or sets the background image.
        /// </summary>
        public string PiPBackgroundImage
        {
            get
            {
                // Only the second camera in picture-in-picture mode has a background image.
                if (this.Index != 2 || ((PictureInPictureProperties)Application.Current.Resources["PictureInPictureProperties"]).CameraMode != CameraModeType.PictureInPicture)
                {
                    return string.Empty;
                }

                return this.pipBackground;
            }

            set
            {
                // This compares against the getter, which returns empty for cameras other than
                // camera 2 in picture-in-picture mode. Setting empty there is therefore a no-op,
                // while setting any other value stores it but keeps it hidden.
                if (value != this.PiPBackgroundImage)
                {
                    this.pipBackground = value;
                    this.RaisePropertyChanged(nameof(this.PiPBackgroundImage));
                    this.RaiseOnHasChanged(nameof(this.PiPBackgroundImage));
                }
            }
        }

        /// <summary>
        /// Gets the clear background image <see cref="ICommand"/>.
        /// </summary>
        public ICommand ClearPiPBackgroundImage { get; private set; }

        /// <summary>
        /// Gets the set background image <see cref="ICommand"/>.
        /// </summary>
        public ICommand SetPiPBackgroundImage { get; private set; }

        /// <summary>
        /// Gets a value indicating whether the element is moveable by the user.
        /// </summary>
        protected internal override bool IsMoveable
        {
            get
            {
                // Returning false avoids a null Pip before the constructor has assigned it.
                if (this.Pip == null)
                {
                    // This can be called from the base class constructor, before this.Pip has been assigned.
                    return false;
                }

                // The element cannot be moved in side-by-side mode or while cropping. The cursor
                // is updated here as a side effect of reading this.
                bool ret = this.Pip.CameraMode != CameraModeType.TwoCamera && this.isCropping == false;
                this.Cursor = ret ? System.Windows.Input.Cursors.SizeAll : null;
                return ret;
            }
        }

        /// <summary>
        /// Gets the maximum size of the pip when cropping.
        /// </summary>
        internal override Size MaximumSize
        {
            get
            {
                // InputRegion stores right and bottom edges in its Size, so subtracting Left and
                // Top yields the true cropped extent; e.g. region (300, 0, 900, 1080) gives a
                // maximum of 600 x 1080.
                return new Size(this.InputRegion.Width - this.InputRegion.Left, this.InputRegion.Height - this.InputRegion.Top);
            }
        }

        /// <summary>
        /// Gets the original size in pixels.
        /// </summary>
        protected internal override Size? OriginalSize
        {
            get
            {
                // A cropped element reports the cropped extent as its native size, and an
                // uncropped one reports the canvas size.
                return this.IsCropped ? this.MaximumSize : (Application.Current.Resources["SceneCanvas"] as SceneCanvas).CanvasSize;
            }
        }

        internal override bool CanResize => this.canResize;

        private PipCropElement CropElement { get; set; }

        private PictureInPictureProperties Pip { get; set; }

        private bool SaveChangeRequired { get; set; }

        private SceneCanvas SceneCanvas { get; set; }

        private Size? PreCropSize { get; set; }

        private Rect? PreCropInputRegion { get; set; }

        private bool? PreCropIsCropped { get; set; }

        /// <summary>
        /// Get the element image for use in the thumbnail.
        /// </summary>
        /// <param name="ctx">DrawingContext.</param>
        /// <param name="addDynamicLayer">if true renders the bounding box.</param>
        /// <param name="width">actual width of the element.</param>
        /// <param name="height">actual height of the element.</param>
        /// <param name="location">the location to print the thumbnail.</param>
        protected internal override void GetThumbnailImage(DrawingContext ctx, bool addDynamicLayer, out double width, out double height, Point location = default(Point))
        {
            // The background of our Pip element can be transparent so for use with the thumbnail control Solid Color PiP is used instead.
            this.RenderPip(ctx, location);
            width = this.Width;
            height = this.Height;
        }

        /// <summary>
        /// Gets the unique save name for the given element.
        /// </summary>
        /// <param name="elements">The current elements.</param>
        /// <returns>A unique save name.</returns>
        protected internal override string GetUniqueSaveName(List<Element> elements)
        {
            // The save name depends only on the index, so each camera keeps one fixed slot
            // whatever other elements exist.
            string fileLocation = $"PiP_{this.Index}";
            return fileLocation;
        }

        /// <summary>
        /// Called when a Key is pressed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The args.</param>
        protected internal override void OnKeyDown(object sender, KeyEventArgs e)
        {
            if (this.IsCropping)
            {
                // While cropping, all keys go to the crop element, including Delete.
                this.CropElement.OnKeyDown(sender, e);
            }
            else
            {
                switch (e.Key)
                {
                    case Key.Delete:
                    case Key.Back:
                        var pip = (PictureInPictureProperties)Application.Current.Resources["PictureInPictureProperties"];
                        // Cameras cannot be removed in side-by-side mode. In other modes camera 1
                        // can be removed only in floating camera mode, and camera 2 always.
                        if (pip.CameraMode != CameraModeType.TwoCamera)
                        {
                            switch (this.Index)
                            {
                                case 1:
                                    if (pip.CameraMode == CameraModeType.FloatingCamera)
                                    {
                                        (Application.Current.Resources["PictureInPictureProperties"] as PictureInPictureProperties).EnableCamera1 = false;
                                    }

                                    break;

                                case 2:
                                    (Application.Current.Resources["PictureInPictureProperties"] as PictureInPictureProperties).EnableCamera2 = false;
                                    break;

                                default:
                                    MessageBox.Show($"Camera {this.Index} not handled.");
                                    break;
                            }
                        }

                        // Delete and Back are always marked handled, even when nothing was
                        // removed, so base handling does not act on them.
                        e.Handled = true;
                        break;

                    default:
                        base.OnKeyDown(sender, e);
                        break;
                }
            }
        }

        /// <summary>
        /// Renders the visual for this <see cref="T:System.Windows.UIElement"/> object.
        /// </summary>
        /// <param name="drawingContext">Updated drawing commands.</param>
        protected override void OnRender(DrawingContext drawingContext)
        {
            // While hidden, the element forces its Visibility binding to refresh instead of
            // drawing, so the converter can collapse it.
            if (!this.CameraVisible)
            {
                this.GetBindingExpression(VisibilityProperty).UpdateTarget();
            }
            else
            {
                this.RenderPip(drawingContext);
            }

            // The deferred save notification is raised from render, after the layout for the
            // change has been applied. It is raised at most once per flag.
            if (this.SaveChangeRequired)
            {
                this.RaiseOnHasChanged("PiP");
                this.SaveChangeRequired = false;
            }
        }

        /// <summary>
        /// Invalidates the dynamic adaorner.
        /// </summary>
        internal void InvalidateAdorner()
        {
            this.DynamicLayerAdorner.InvalidateVisual();
        }

        /// <summary>
        /// Virtual method for overridden elements to complete extra work when they are selected.
        /// </summary>
        internal void SelectedElement()
        {
            if (!this.IsSelected)
            {
                ((SceneCanvas)Application.Current.Resources["SceneCanvas"]).SelectedElement = this;
                this.CropElement.IsSelected = true;
            }
        }

        /// <summary>
        /// Sets the crop input region.
        /// </summary>
        /// <param name="inputRegion">The input region</param>
        internal void SetInputRegion(Rect inputRegion)
        {
            // A change is recorded only when the region really differs. Passing the same region
            // marks that nothing was cropped.
            if (this.InputRegion.Location.X != inputRegion.Location.X
                || this.InputRegion.Location.Y != inputRegion.Location.Y
                || this.InputRegion.Size.Width != inputRegion.Size.Width
                || this.InputRegion.Size.Height != inputRegion.Size.Height)
            {
                this.IsCropped = true;
                this.WasCropped = true;
                this.InputRegion = new Rect(inputRegion.Location, inputRegion.Size);
            }
            else
            {
                this.WasCropped = false;
            }
        }

        /// <summary>
        /// If called, will initiate the bounding box top adorner
        /// </summary>
        private void AddDynamicLayerAdorner()
        {
            // Only one adorner is kept at a time; any earlier one is detached first.
            if (this.DynamicLayerAdorner != null)
            {
                // Remove the old adorner first.
                this.RemoveDynamicLayerAdorner();
            }

            AdornerLayer adornerLayer = AdornerLayer.GetAdornerLayer(this);

            if (adornerLayer != null)
            {
                this.CropElement = new PipCropElement(this);
                this.DynamicLayerAdorner = new DynamicAdorner(this, this.CropElement, 1, 1);
                // If there is no adorner layer, no crop element is created, and key handling while
                // cropping would then fail.
                adornerLayer.Add(this.DynamicLayerAdorner);
            }
        }

        /// <summary>
        /// Cancel crop.
        /// </summary>
        /// <param name="param">unsued.</param>
        /// <returns>return true if cropping, else false.</returns>
        private bool CanCancelCrop(object param)
        {
            return this.isCropping;
        }

        /// <summary>
        /// Crop pip.
        /// </summary>
        /// <param name="param">unused.</param>
        /// <returns>returns true.</returns>
        private bool CanCropPip(object param)
        {
            return true;
        }

        /// <summary>
        /// Sets the background image.
        /// </summary>
        /// <param name="param">unused.</param>
        /// <returns>returns true is pip is second camera, else false.</returns>
        private bool CanSetPiPBackgroundImage(object param)
        {
            return this.Index == 2 && ((PictureInPictureProperties)Application.Current.Resources["PictureInPictureProperties"]).CameraMode == CameraModeType.PictureInPicture;
        }

        /// <summary>
        /// Clears the background image.
        /// </summary>
        /// <param name="param">unused.</param>
        /// <returns>returns true if image is not empty.</returns>
        private bool CanClearPiPBackgroundImage(object param)
        {
            return !string.IsNullOrEmpty(this.PiPBackgroundImage);
        }

        /// <summary>
        /// Cancels Cropping.
        /// </summary>
        /// <param name="param">Unused.</param>
        private void ExecuteCancelCrop(object param)
        {
            // Leaving crop mode first removes the adorner and crop element, so nothing is left
            // that could read the values restored below.
            this.IsCropping = false;

            // State is restored only when a full snapshot from ExecuteCropPip exists. Each
            // snapshot is used once and then cleared.
            if (this.PreCropSize != null && this.PreCropInputRegion != null && this.PreCropIsCropped != null)
            {
                this.Width = this.PreCropSize.Value.Width;
                this.Height = this.PreCropSize.Value.Height;
                this.InputRegion = this.PreCropInputRegion.Value;
                this.IsCropped = this.PreCropIsCropped.Value;

                this.PreCropSize = null;
                this.PreCropInputRegion = null;
                this.PreCropIsCropped = null;
            }
        }

        /// <summary>
        /// Crops the PiP.
        /// </summary>
        /// <param name="param">unused, set to null to force an undo of the crop.</param>
        private void ExecuteCropPip(object param)
        {
            double newWidth = 0;
            double newHeight = 0;
            Point newLocation = new Point();

            // The pre-crop snapshot must be taken before UndoCrop, because UndoCrop clears
            // IsCropped and resets InputRegion. Taking it later would leave Cancel with nothing to
            // restore.
            if (!this.IsCropping)
            {
                this.PreCropInputRegion = new Rect(this.InputRegion.Location, this.InputRegion.Size);
                this.PreCropSize = new Size(this.Size.Width, this.Size.Height);
                this.PreCropIsCropped = this.IsCropped;

                // We're not in crop mode yet. First, undo the crop so he whole (cropped) area is shown ready to crop.
                this.UndoCrop(out newWidth, out newHeight, out newLocation);
            }
            else
            {
                // IsCropped is set before the region is computed, so OriginalSize and MaximumSize
                // switch to the cropped basis before InputRegion is assigned.
                this.IsCropped = true;

                newWidth = this.CropElement.Size.Width;
                newHeight = this.CropElement.Size.Height;

                // Calculate camera's new input region in relation to image resized to canvas size.
                Size parentSize = ((SceneCanvas)Application.Current.Resources["SceneCanvas"]).CanvasSize;
                // Input region is scaled from element pixels to canvas pixels; e.g. canvas 1920
                // wide, element 640 wide, crop X 100 gives a left edge of 300. The Size here holds
                // the right and bottom edges rather than a width and height, so a crop at X 100,
                // width 200 gives 900, not 600.
                this.InputRegion = new Rect(
                    new Point(Convert.ToInt32((parentSize.Width / this.Size.Width) * (this.CropElement.Location.X)), Convert.ToInt32((parentSize.Height / this.Size.Height) * (this.CropElement.Location.Y))),
                    new Size(Convert.ToInt32(((this.CropElement.Size.Width + this.CropElement.Location.X) / this.Size.Width) * parentSize.Width), Convert.ToInt32(((this.CropElement.Size.Height + this.CropElement.Location.Y) / this.Size.Height) * parentSize.Height)));
            }

            // Width is rounded down to a multiple of 16 and height to an even number; e.g. 650 x
            // 361 becomes 640 x 360. A crop narrower than 16 pixels ends up with a width of 0.
            this.Width = newWidth - (newWidth % 16);
            this.Height = newHeight - (newHeight % 2);

            // Passing a non-null parameter keeps the crop mode as it is. The camera mode handler
            // relies on this by passing the element itself, which keeps the crop change separate
            // from the crop mode change that follows it.
            if (param == null)
            {
                this.IsCropping = !this.IsCropping;
            }
        }

        /// <summary>
        /// Sets the background image.
        /// </summary>
        /// <param name="param">unused.</param>
        private void ExecuteSetPiPBackgroundImage(object param)
        {
            if (LoadBackgroundImage(Properties.Resources.SelectBackgroundImage, out string backgroundImage))
            {
                this.PiPBackgroundImage = backgroundImage;
            }
        }

        /// <summary>
        /// Clears the background image.
        /// </summary>
        /// <param name="param">unused.</param>
        private void ExecuteClearPiPBackgroundImage(object param)
        {
            this.PiPBackgroundImage = string.Empty;
        }

        /// <summary>
        /// Renders the PiP.
        /// </summary>
        /// <param name="drawingContext">drawing context for rendering border lines.</param>
        /// <param name="location">Location if to get the element visual.</param>
        private void RenderPip(DrawingContext drawingContext, Point location = default(Point))
        {
            // The pen is twice the border thickness. Assuming the lines run along the element
            // edge, about half of each stroke falls outside it.
            Pen outlinePen = new Pen(new SolidColorBrush(this.Pip.BorderColour), this.Pip.BorderThickness * 2);

            // The border helpers return null ends for edges they skip; only edges with both ends
            // are drawn. The vertical pass reuses the same points by reference.
            Helper.GetHorizontalBorder(this, this.SceneCanvas.CanvasSize, this.Pip.BorderThickness, out Point? topLeft, out Point? topRight, out Point? bottomLeft, out Point? bottomRight, location);

            if (topLeft.HasValue && topRight.HasValue)
            {
                drawingContext.DrawLine(outlinePen, topLeft.Value, topRight.Value);
            }

            if (bottomLeft.HasValue && bottomRight.HasValue)
            {
                drawingContext.DrawLine(outlinePen, bottomLeft.Value, bottomRight.Value);
            }

            Helper.GetVerticalBorder(this, this.SceneCanvas.CanvasSize, this.Pip.BorderThickness, out topLeft, out topRight, out bottomLeft, out bottomRight, location);

            if (topLeft.HasValue && topRight.HasValue)
            {
                drawingContext.DrawLine(outlinePen, topLeft.Value, topRight.Value);
            }

            if (bottomLeft.HasValue && bottomRight.HasValue)
            {
                drawingContext.DrawLine(outlinePen, bottomLeft.Value, bottomRight.Value);
            }

            outlinePen = null;

            if (this.DynamicLayerAdorner != null)
            {
                this.DynamicLayerAdorner.InvalidateVisual();
            }
        }

        /// <summary>
        /// Undoes the crop, returns all values to full canvas size and ratio.
        /// </summary>
        /// <param name="newWidth">new Width.</param>
        /// <param name="newHeight">new Height.</param>
        /// <param name="newLocation">new Location.</param>
        private void UndoCrop(out double newWidth, out double newHeight, out Point newLocation)
        {
            if (this.IsCropped)
            {
                this.IsCropped = false;

                // An uncropped element is shown at one third of the maximum size; e.g. 1920 x 1080
                // gives 640 x 360 before rounding.
                newWidth = this.maximumSize.Width / 3;
                newHeight = this.maximumSize.Height / 3;
                newLocation = new Point(this.Location.X, this.Location.Y);

                // OriginalSize is read after IsCropped was cleared above, so it returns the full
                // canvas size and not the cropped maximum.
                this.InputRegion = new Rect(new Point(0, 0), this.OriginalSize.Value);
            }
            else
            {
                newWidth = this.Size.Width;
                newHeight = this.Size.Height;
                newLocation = new Point(this.Location.X, this.Location.Y);
            }
        }

        /// <summary>
        /// Moves the element if the location changes (with UI thread safety).
        /// </summary>
        /// <param name="newLocation">New location.</param>
        private void UpdateLocation(Point newLocation)
        {
            Application.Current.Dispatcher.Invoke(
                () =>
                {
                    this.SetLocation(newLocation);
                },
                System.Windows.Threading.DispatcherPriority.Background);
        }

        /// <summary>
        /// Updates whether or not the element can be resized.
        /// </summary>
        private void SetCanResize()
        {
            // The same rule as IsMoveable applies. On a change the element is deselected, so
            // selection adorners are rebuilt with the new resize ability.
            var newValue = this.Pip.CameraMode != CameraModeType.TwoCamera && !this.isCropping;
            if (newValue != this.canResize)
            {
                this.canResize = newValue;
                this.RaisePropertyChanged(nameof(this.CanResize));

                this.IsSelected = false;

                // Update whether the element can be moved.
                MoveHelper.SetIsMovable(this, this.IsMoveable);
            }
        }

        /// <summary>
        /// Monitors for any changes to the ctx class manually.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The property changed arguments.</param>
        private void PictureInPictureElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Change notifications are suppressed while reacting to shared property changes. The
            // suppression is released only if this call set it, so nested calls keep the outer
            // suppression.
            bool supressed = Element.SetSupressIHasChanged(this);
            bool saveChangeRequired = false;

            switch (e.PropertyName)
            {
                case nameof(this.Pip.CameraMode):
                    saveChangeRequired = true;

                    this.RaisePropertyChanged(nameof(this.CameraVisible));
                    // Half setting cameras to be clickable, move and resize.
                    this.RaisePropertyChanged(nameof(this.IsMoveable));
                    this.SetCanResize();

                    // Any existing crop is cleared first. While not cropping, this only snapshots
                    // and undoes the crop; passing a parameter keeps crop mode off.
                    if (this.IsCropped)
                    {
                        this.CropPip.Execute(this);
                    }

                    // Crop mode is left before SetLocation resizes the element for the new mode.
                    this.IsCropping = false;

                    switch (this.Index)
                    {
                        case 1:
                            this.SetLocation(this.Pip.Camera1Location);
                            if (this.Pip.CameraMode != CameraModeType.PictureInPicture)
                            {
                                this.SceneCanvas.SelectedElement = this;
                            }

                            break;
                        case 2:
                            this.SetLocation(this.Pip.Camera2Location);
                            if (this.Pip.CameraMode == CameraModeType.PictureInPicture)
                            {
                                this.SceneCanvas.SelectedElement = this;
                            }

                            break;
                    }

                    break;

                case nameof(this.Pip.EnableCamera1):
                case nameof(this.Pip.EnableCamera2):
                    this.RaisePropertyChanged(nameof(this.CameraVisible));
                    // Half setting cameras to be clickable, move and resize.
                    this.RaisePropertyChanged(nameof(this.IsMoveable));
                    this.SetCanResize();

                    bool selectedElement = false;
                    switch (this.Index)
                    {
                        case 1:
                            if (this.Pip.EnableCamera1)
                            {
                                if (this.Pip.CameraMode == CameraModeType.FloatingCamera)
                                {
                                    this.SceneCanvas.SelectedElement = this;
                                }

                                selectedElement = true;
                            }
                            else
                            {
                                if (this.SceneCanvas.SelectedElement == this)
                                {
                                    this.SceneCanvas.SelectedElement = null;
                                }
                            }

                            break;
                        case 2:
                            if (this.Pip.EnableCamera2)
                            {
                                this.SceneCanvas.SelectedElement = this;
                                selectedElement = true;
                            }
                            else
                            {
                                if (this.SceneCanvas.SelectedElement == this)
                                {
                                    this.SceneCanvas.SelectedElement = null;
                                }
                            }

                            break;
                    }

                    // When a cropped camera is re-enabled by the user, it returns to full view at
                    // a third of the canvas. The work is skipped during initialisation and scene
                    // loading so that saved crops survive.
                    if (selectedElement && this.IsCropped && !this.IsInitialising && !((SceneCanvas)Application.Current.Resources["SceneCanvas"]).IsLoadingScene)
                    {
                        double newWidth = 0;
                        double newHeight = 0;
                        Point newLocation = new Point();
                        this.UndoCrop(out newWidth, out newHeight, out newLocation);
                        this.Width = newWidth - (newWidth % 16);
                        this.Height = newHeight - (newHeight % 2);

                        // Moving to the origin is queued at background priority, so it runs after
                        // the size change above has been laid out.
                        Task.Run(() => this.UpdateLocation(new Point(0, 0)));
                    }

                    break;
                case nameof(this.Pip.Camera1Location):
                    if (this.Pip.CameraMode == CameraModeType.TwoCamera && this.Index == 1)
                    {
                        this.SetLocation(this.Pip.Camera1Location);
                    }

                    break;
                case nameof(this.Pip.Camera2Location):
                    if (this.Pip.CameraMode == CameraModeType.TwoCamera && this.Index == 2)
                    {
                        this.SetLocation(this.Pip.Camera2Location);
                    }

                    break;
                case nameof(this.Pip.BorderThickness):
                case nameof(this.Pip.BorderColour):
                    // Border settings are shared, so only camera 2 flags a save, to avoid
                    // duplicates. Both cameras redraw.
                    if (this.Index == 2 && !((SceneCanvas)Application.Current.Resources["SceneCanvas"]).IsLoadingScene)
                    {
                        this.SaveChangeRequired = true;
                    }

                    this.InvalidateVisual();

                    break;
            }

            if (supressed)
            {
                Element.ClearSupressIHasChanged(this);
            }

            // Only camera 1 reports a camera mode change, so a single shared change is not saved
            // twice.
            if (saveChangeRequired && this.Index == 1 && !((SceneCanvas)Application.Current.Resources["SceneCanvas"]).IsLoadingScene)
            {
                this.SaveChangeRequired = true;
            }
        }

        /// <summary>
        /// Removes the <see cref="DynamicAdorner"/>.
        /// </summary>
        private void RemoveDynamicLayerAdorner()
        {
            if (this.DynamicLayerAdorner != null)
            {
                AdornerLayer adornerLayer = AdornerLayer.GetAdornerLayer(this);

                if (adornerLayer != null)
                {
                    // Remove adorner from the adorner layer.
                    adornerLayer.Remove(this.DynamicLayerAdorner);

                    // The adorner is detached from its child before the reference is dropped. The
                    // crop element is released with it.
                    this.DynamicLayerAdorner.RemoveChild();
                    this.DynamicLayerAdorner = null;
                    this.CropElement = null;
                }
            }

            ((SceneCanvas)Application.Current.Resources["SceneCanvas"]).SelectedElement = null;
            ((ViewProperties)Application.Current.Resources["ViewProperties"]).ActiveView = ViewType.Scene;

            // Reselection is queued through the dispatcher so it runs after the deselection above
            // has taken effect.
            Task.Run(() => this.SelectThis());
        }

        /// <summary>
        /// Selects this element in a thread safe manner.
        /// </summary>
        private void SelectThis()
        {
            Application.Current.Dispatcher.Invoke(() => ((SceneCanvas)Application.Current.Resources["SceneCanvas"]).SelectedElement = this);
        }

        /// <summary>
        /// Sets the location based on the given <see cref="CameraLocationType"/>.
        /// </summary>
        /// <param name="cameraLocation">Location base don <see cref="CameraLocationType"/>.</param>
        private void SetLocation(CameraLocationType cameraLocation)
        {
            // The size is set before the position, because side-by-side and floating positions are
            // derived from the new Width and Height.
            var size = PictureInPictureDefaults.GetCameraSize(this.Index, this.Pip.CameraMode, this.SceneCanvas.CanvasSize);
            this.Width = size.Width;
            this.Height = size.Height;

            switch (this.Pip.CameraMode)
            {
                case CameraModeType.PictureInPicture:
                    // Always at 0, 0.
                    this.SetLocation(new Point(0, 0));
                    break;
                case CameraModeType.TwoCamera:
                    switch (cameraLocation)
                    {
                        case CameraLocationType.TopLeft:
                            this.SetLocation(new Point(0, 0));
                            break;
                        case CameraLocationType.TopRight:
                            // In side-by-side mode each tile is one grid cell, so a width offset
                            // puts a tile in the right column; e.g. 960 wide tiles place the right
                            // ones at X 960.
                            this.SetLocation(new Point(this.Width, 0));
                            break;
                        case CameraLocationType.BottomLeft:
                            this.SetLocation(new Point(0, this.Height));
                            break;
                        case CameraLocationType.BottomRight:
                            this.SetLocation(new Point(this.Width, this.Height));
                            break;
                    }

                    break;
                case CameraModeType.FloatingCamera:
                    if (this.Index == 1)
                    {
                        // Camera 1 on top left
                        this.SetLocation(new Point(0, 0));
                    }
                    else
                    {
                        // Camera 2 on bottom right
                        this.SetLocation(new Point(this.SceneCanvas.CanvasSize.Width - this.Width, this.SceneCanvas.CanvasSize.Height - this.Height));
                    }

                    break;
            }
        }
    }
}
