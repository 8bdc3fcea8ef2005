/*
 * Hosts the scene designer canvas inside a scroll viewer and turns mouse and keyboard input into
 * paste, zoom, scroll and drag-pan actions on the SceneCanvas application resource. The
 * constructor refills the canvas whenever SceneCanvas.AvailableElements changes, and redraws it
 * when picture-in-picture properties change. A wheel zoom stores the cursor's canvas position in
 * SceneCanvas.LastMousePositionOnTarget, and scrollViewer_ScrollChanged then shifts the offsets so
 * that point stays under the cursor once the extent changes; without a stored position, it keeps
 * the last viewport centre fixed instead. A press starts a drag pan, MouseMove converts it into
 * scroll offsets, and the button release ends it. On the first layout pass that has an adorner
 * layer, and only outside design mode, the view attaches its SceneViewAdorner, runs NewScene and
 * may check for updates.
 */
namespace ZenveTec
{
    using Racelogic.Core.Win;
    using MelmevoCommand = Racelogic.Core.Win.RacelogicCommand;
    public partial class SceneView : System.Windows.Controls.UserControl, System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// Raw flag behind ContextMenuVisible; the mouse handlers write it directly without
        /// notifying, and scrollViewer_PreviewMouseUp sends the notification afterwards.
        /// </summary>
        private bool contextMenuVisible = true;

        public SceneView()
        {
            this.InitializeComponent();
            // Taken from application resources, so the adorner and the other handlers work on this
            // same looked-up resource rather than on a private copy.
            this.SceneCanvas = (SceneCanvas)System.Windows.Application.Current.Resources["SceneCanvas"];

            // Make sure the others can find the scene designer.
            this.SceneCanvas.SceneDesigner = this.theCanvas;

            // Paste can run only while the clipboard list is non-empty; CanPasteElement checks
            // this.
            this.PasteElement = new MelmevoCommand(this.ExecutePasteElement, this.CanPasteElement);

            // Any change, even a single add, clears and re-adds every element, so the canvas
            // children always end up in the collection's order.
            this.SceneCanvas.AvailableElements.CollectionChanged += (s, e) =>
            {
                // Populate the scene designer with all available elements.
                this.theCanvas.Children.Clear();
                foreach (Element element in this.SceneCanvas.AvailableElements)
                {
                    this.theCanvas.Children.Add(element);
                }
            };

            ((PictureInPictureProperties)System.Windows.Application.Current.Resources["PictureInPictureProperties"]).PropertyChanged += (s, e) => { this.theCanvas.InvalidateVisual(); };
        }

        public bool ContextMenuVisible
        {
            get
            {
                // The flag alone is not enough: there must also be something to offer. For
                // example, with the flag true, an empty clipboard and nothing to undo or redo, the
                // menu stays hidden.
                return this.contextMenuVisible && (this.SceneCanvas.ClipBoardElements.Count > 0 || Undo.CanRedo || Undo.CanUndo);
            }

            set
            {
                // Notifies only on a real change; handlers that write the field directly must
                // notify themselves.
                if (value != this.contextMenuVisible)
                {
                    this.contextMenuVisible = value;
                    this.OnNotify("ContextMenuVisible");
                }
            }
        }

        public System.Windows.Input.ICommand PasteElement { get; private set; }

        private System.Windows.Point? LastCenterPositionOnTarget { get; set; }

        private System.Windows.Point? LastDragPoint { get; set; }

        private System.Windows.Point MousePosition { get; set; }

        private PictureInPictureProperties PiP { get; set; }

        private SceneViewAdorner SceneAdorner { get; set; }

        private SceneCanvas SceneCanvas { get; set; }

        private System.Windows.Point? ScrollLastDragPoint { get; set; }

        private void CancelScrolling()
        {
            // Releases the canvas capture first, then clears any capture still held by another
            // element.
            this.theCanvas.ReleaseMouseCapture();
            System.Windows.Input.Mouse.Capture(null);
        }

        private bool CanPasteElement(object param)
        {
            // Reads the resource directly; the count must be above zero for paste to be offered.
            return ((SceneCanvas)System.Windows.Application.Current.Resources["SceneCanvas"]).ClipBoardElements.Count > 0;
        }

        private void ExecutePasteElement(object param)
        {
            // Get position of the mouse
            System.Windows.Point mousePosition = this.GetMousePosition();
            // Coordinates are cast to int, which truncates toward zero, so a canvas position of
            // (120.7, 45.9) pastes at (120, 45).
            this.SceneCanvas.PasteElement(new System.Windows.Point((int)mousePosition.X, (int)mousePosition.Y));
        }

        private System.Windows.Point GetMousePosition()
        {
            // Converts the zoom level, canvas size and this control's size into the factor between
            // screen pixels and canvas units; it is recomputed on each call because any of those
            // inputs can change.
            double scaleFactor = (double)((ZoomLevelConverter)System.Windows.Application.Current.Resources["ZoomLevelConverter"]).Convert(new object[] { this.SceneCanvas.ZoomLevel, this.SceneCanvas.CanvasSize, this.ActualWidth, this.ActualHeight }, typeof(double), null, System.Globalization.CultureInfo.CurrentCulture);

            // Use this to get correct mouse position regardless of scroll bar position or shape of window, i.e. don't need to get element where we want to insert but works outside canvas.
            System.Windows.Point mouse = System.Windows.Input.Mouse.GetPosition(this);
            System.Windows.Vector canvasOffset = System.Windows.Media.VisualTreeHelper.GetOffset(this.theCanvas);
            // Subtracting the canvas offset makes the position relative to the canvas, and the
            // clamp maps points left of or above it to 0. For example, mouse (250, 140), offset
            // (50, 40) and scale 2 give (200, 100) / 2 = (100, 50).
            mouse.X = System.Math.Max(mouse.X - canvasOffset.X, 0);
            mouse.Y = System.Math.Max(mouse.Y - canvasOffset.Y, 0);

            // Scale to the canvas zoom level.
            mouse = new System.Windows.Point(mouse.X / scaleFactor, mouse.Y / scaleFactor);

            return mouse;
        }

        private void OnNotify(string PropertyName)
        {
            this.PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(PropertyName));
        }

        private void root_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.V)
            {
                // Auto-repeat is ignored, so holding Ctrl+V pastes once; the key is marked handled
                // only when a paste actually ran.
                if (!e.IsRepeat && ((System.Windows.Input.Keyboard.Modifiers & System.Windows.Input.ModifierKeys.Control) == System.Windows.Input.ModifierKeys.Control))
                {
                    if (this.PasteElement.CanExecute(null))
                    {
                        this.PasteElement.Execute(null);
                        e.Handled = true;
                    }
                }
            }
        }

        private void ScrollLeftRight(System.Windows.Controls.ScrollViewer scrollViewer, int value)
        {
            // A negative wheel delta, meaning rotation toward the user, scrolls right; zero or
            // positive scrolls left, one line per wheel event regardless of the delta's size.
            if (value < 0)
            {
                scrollViewer.LineRight();
            }
            else
            {
                scrollViewer.LineLeft();
            }
        }

        private void ScrollUpDown(System.Windows.Controls.ScrollViewer scrollViewer, int value)
        {
            // A negative delta scrolls down; zero or positive scrolls up.
            if (value < 0)
            {
                scrollViewer.LineDown();
            }
            else
            {
                scrollViewer.LineUp();
            }
        }

        private void scrollViewer_PreviewMouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // The flag is true only for a right press whose original source is a Canvas; a press
            // with any other button or on any other target hides the menu.
            this.contextMenuVisible = e.ChangedButton == System.Windows.Input.MouseButton.Right && e.OriginalSource is System.Windows.Controls.Canvas;
        }

        private void scrollViewer_PreviewMouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Lets bindings re-read the getter once the press that set the flag is over.
            this.OnNotify("ContextMenuVisible");
        }

        private void scrollViewer_PreviewMouseWheel(object sender, System.Windows.Input.MouseWheelEventArgs e)
        {
            // Records the cursor on the canvas before any zoom, so scrollViewer_ScrollChanged can
            // keep that point under the cursor once the extent grows or shrinks.
            this.SceneCanvas.LastMousePositionOnTarget = System.Windows.Input.Mouse.GetPosition(this.theCanvas);

            // The modifier checks run in order, so the first match wins; with Ctrl+Shift in
            // ZoomInOut mode, the view scrolls horizontally. Each handled branch sets Handled so
            // the ScrollViewer does not also apply its own wheel scrolling; an unknown mode is
            // left unhandled.
            switch (this.SceneCanvas.SceneMouseWheelAction)
            {
                case SceneMouseWheelActionType.ZoomInOut:
                    if ((System.Windows.Input.Keyboard.Modifiers & System.Windows.Input.ModifierKeys.Control) == System.Windows.Input.ModifierKeys.Control)
                    {
                        this.ScrollLeftRight((System.Windows.Controls.ScrollViewer)sender, e.Delta);
                        e.Handled = true;
                    }
                    else if ((System.Windows.Input.Keyboard.Modifiers & System.Windows.Input.ModifierKeys.Shift) == System.Windows.Input.ModifierKeys.Shift)
                    {
                        this.ScrollUpDown((System.Windows.Controls.ScrollViewer)sender, e.Delta);
                        e.Handled = true;
                    }
                    else
                    {
                        this.MousePosition = this.GetMousePosition();
                        this.Zoom(e.Delta);
                        e.Handled = true;
                    }

                    break;
                case SceneMouseWheelActionType.ScrollUpDown:
                    if ((System.Windows.Input.Keyboard.Modifiers & System.Windows.Input.ModifierKeys.Alt) == System.Windows.Input.ModifierKeys.Alt)
                    {
                        this.Zoom(e.Delta);
                        e.Handled = true;
                    }
                    else if ((System.Windows.Input.Keyboard.Modifiers & System.Windows.Input.ModifierKeys.Control) == System.Windows.Input.ModifierKeys.Control)
                    {
                        this.ScrollLeftRight((System.Windows.Controls.ScrollViewer)sender, e.Delta);
                        e.Handled = true;
                    }
                    else
                    {
                        this.ScrollUpDown((System.Windows.Controls.ScrollViewer)sender, e.Delta);
                        e.Handled = true;
                    }

                    break;
                case SceneMouseWheelActionType.ScrollLeftRight:
                    if ((System.Windows.Input.Keyboard.Modifiers & System.Windows.Input.ModifierKeys.Alt) == System.Windows.Input.ModifierKeys.Alt)
                    {
                        this.Zoom(e.Delta);
                        e.Handled = true;
                    }
                    else if ((System.Windows.Input.Keyboard.Modifiers & System.Windows.Input.ModifierKeys.Shift) == System.Windows.Input.ModifierKeys.Shift)
                    {
                        this.ScrollUpDown((System.Windows.Controls.ScrollViewer)sender, e.Delta);
                        e.Handled = true;
                    }
                    else
                    {
                        this.ScrollLeftRight((System.Windows.Controls.ScrollViewer)sender, e.Delta);
                        e.Handled = true;
                    }

                    break;
                default:
                    break;
            }
        }

        private void scrollViewer_MouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (e.ChangedButton == System.Windows.Input.MouseButton.Middle)
            {
                // A middle-button release always resets the zoom to fit the screen.
                this.SceneCanvas.ZoomLevel = ZoomLevelType.FitToScreen;
                e.Handled = true;
            }
        }

        private void scrollViewer_ScrollChanged(object sender, System.Windows.Controls.ScrollChangedEventArgs e)
        {
            // Publishes the current offsets on every scroll change, including ones caused only by
            // panning.
            this.SceneCanvas.ScrollViewerOffset = new System.Windows.Point(e.HorizontalOffset, e.VerticalOffset);
            // The re-anchoring below runs only when the extent changes, as it does on a zoom;
            // plain scrolling skips it.
            if (e.ExtentHeightChange != 0 || e.ExtentWidthChange != 0)
            {
                System.Windows.Point? targetBefore = null;
                System.Windows.Point? targetNow = null;

                // With no wheel position stored, as after a keyboard zoom, the last viewport
                // centre is kept fixed instead. On the very first extent change there is no centre
                // yet, so nothing is adjusted.
                if (!this.SceneCanvas.LastMousePositionOnTarget.HasValue)
                {
                    if (this.LastCenterPositionOnTarget.HasValue)
                    {
                        System.Windows.Point centerOfViewport = new System.Windows.Point(this.scrollViewer.ViewportWidth / 2, this.scrollViewer.ViewportHeight / 2);
                        System.Windows.Point centerOfTargetNow = this.scrollViewer.TranslatePoint(centerOfViewport, this.theCanvas);

                        targetBefore = this.LastCenterPositionOnTarget;
                        targetNow = centerOfTargetNow;
                    }
                }
                else
                {
                    targetBefore = this.SceneCanvas.LastMousePositionOnTarget;
                    targetNow = System.Windows.Input.Mouse.GetPosition(this.theCanvas);

                    // Cleared so a wheel position anchors only the one extent change that follows
                    // it.
                    this.SceneCanvas.LastMousePositionOnTarget = null;
                }

                if (targetBefore.HasValue)
                {
                    // Shift in canvas units between where the anchor point was and where it now
                    // lies under the cursor or centre.
                    double dXInTargetPixels = targetNow.Value.X - targetBefore.Value.X;
                    double dYInTargetPixels = targetNow.Value.Y - targetBefore.Value.Y;

                    // Extent-to-canvas ratios turn canvas units into scroll pixels. For example,
                    // with before x=100, now x=80, extent 2000 and canvas width 1000, the ratio is
                    // 2 and the new offset is the old one plus 40.
                    double multiplicatorX = e.ExtentWidth / this.theCanvas.Width;
                    double multiplicatorY = e.ExtentHeight / this.theCanvas.Height;

                    double newOffsetX = this.scrollViewer.HorizontalOffset - (dXInTargetPixels * multiplicatorX);
                    double newOffsetY = this.scrollViewer.VerticalOffset - (dYInTargetPixels * multiplicatorY);
                    // A canvas Width or Height left unset is NaN in WPF, which makes the offsets
                    // NaN; the method then returns before scrolling and without storing a new
                    // centre.
                    if (double.IsNaN(newOffsetX) || double.IsNaN(newOffsetY))
                    {
                        return;
                    }

                    this.scrollViewer.ScrollToHorizontalOffset(newOffsetX);
                    this.scrollViewer.ScrollToVerticalOffset(newOffsetY);
                }

                System.Windows.Point centerOfViewport2 = new System.Windows.Point(this.scrollViewer.ViewportWidth / 2, this.scrollViewer.ViewportHeight / 2);
                // Stores the viewport centre in canvas coordinates so the next extent change has a
                // fallback anchor.
                this.LastCenterPositionOnTarget = this.scrollViewer.TranslatePoint(centerOfViewport2, this.theCanvas);
            }
        }

        private void StartScrolling(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            this.scrollViewer.Cursor = System.Windows.Input.Cursors.SizeAll;
            // The start point is taken in main-window coordinates, because canvas coordinates
            // would shift as the canvas itself scrolls during the drag.
            this.LastDragPoint = e.GetPosition(System.Windows.Application.Current.MainWindow);
            // Capture keeps MouseMove events arriving while the pointer is outside the canvas.
            System.Windows.Input.Mouse.Capture(this.theCanvas);
        }

        private void StopScrolling(System.Windows.Input.MouseButtonEventArgs e)
        {
            this.scrollViewer.Cursor = System.Windows.Input.Cursors.Arrow;
            this.LastDragPoint = null;
            this.CancelScrolling();
        }

        private void theCanvas_LayoutUpdated(object sender, System.EventArgs e)
        {
            // Remove event handler as quickly as possible.
            // Need to wait for the visual layer to be setup but this will always occur when resizing.
            System.Windows.Documents.AdornerLayer adornerLayer = System.Windows.Documents.AdornerLayer.GetAdornerLayer(this.theCanvas);
            if (adornerLayer != null)
            {
                // Unsubscribes on the first pass that has an adorner layer, so the setup below
                // runs once.
                this.theCanvas.LayoutUpdated -= this.theCanvas_LayoutUpdated;

                // Skips adorner setup, the new scene and the update check when running in a
                // designer.
                if (!(bool)System.ComponentModel.DesignerProperties.IsInDesignModeProperty.GetMetadata(typeof(System.Windows.DependencyObject)).DefaultValue)
                {
                    this.SceneAdorner = new SceneViewAdorner(this.theCanvas);
                    adornerLayer.Add(this.SceneAdorner);

                    ((SceneCanvas)System.Windows.Application.Current.Resources["SceneCanvas"]).NewScene.Execute(null);

                    UserSettings userSettings = (UserSettings)System.Windows.Application.Current.Resources["UserSettings"];
                    if (userSettings.AutomaticallyCheckForUpdates)
                    {
                        ((ViewProperties)System.Windows.Application.Current.Resources["ViewProperties"]).CheckForUpdates(false);
                    }
                }
            }
        }

        private void theCanvas_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            ((ViewProperties)System.Windows.Application.Current.Resources["ViewProperties"]).SetActiveViewToScene.Execute(null);
            SceneCanvas sceneCanvas = (SceneCanvas)System.Windows.Application.Current.Resources["SceneCanvas"];
            // Select clears the temporary group by passing no bounds, and Scroll starts a drag
            // pan. ZoomIn and ZoomOut do nothing here because they act on button release.
            switch (sceneCanvas.SceneLeftMouseButtonAction)
            {
                case SceneLeftMouseButtonActionType.Select:
                    sceneCanvas.CheckForTemporaryGroup(null, null);
                    break;
                case SceneLeftMouseButtonActionType.Scroll:
                    this.StartScrolling(sender, e);
                    break;
            }
        }

        private void theCanvas_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            this.scrollViewer.Cursor = System.Windows.Input.Cursors.Arrow;
            ((System.Windows.UIElement)this.scrollViewer).ReleaseMouseCapture();
            this.ScrollLastDragPoint = null;
            // The zoom actions below apply only when no element is selected, so a click that
            // selected an element does not also zoom; a scroll always ends here.
            if (this.SceneCanvas.SelectedElement == null || this.SceneCanvas.SceneLeftMouseButtonAction == SceneLeftMouseButtonActionType.Scroll)
            {
                // Zoom in and zoom out use the same key codes as the keyboard zoom, so both paths
                // share ViewProperties.Zoom.
                switch (this.SceneCanvas.SceneLeftMouseButtonAction)
                {
                    case SceneLeftMouseButtonActionType.ZoomIn:
                        ((ViewProperties)System.Windows.Application.Current.Resources["ViewProperties"]).Zoom(System.Windows.Input.Key.Add);
                        break;
                    case SceneLeftMouseButtonActionType.ZoomOut:
                        ((ViewProperties)System.Windows.Application.Current.Resources["ViewProperties"]).Zoom(System.Windows.Input.Key.Subtract);
                        break;
                    case SceneLeftMouseButtonActionType.Scroll:
                        this.StopScrolling(e);
                        break;
                }
            }
        }

        private void theCanvas_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // LastDragPoint is set only between StartScrolling and StopScrolling, so plain mouse
            // moves pan nothing.
            if (this.LastDragPoint.HasValue)
            {
                // Any drag hides the context menu, so releasing the right button after a pan does
                // not pop it up.
                this.contextMenuVisible = false;

                System.Windows.Point posNow = e.GetPosition(System.Windows.Application.Current.MainWindow);

                double dX = posNow.X - this.LastDragPoint.Value.X;
                double dY = posNow.Y - this.LastDragPoint.Value.Y;

                double scaleFactor = (double)((ZoomLevelConverter)System.Windows.Application.Current.Resources["ZoomLevelConverter"]).Convert(new object[] { this.SceneCanvas.ZoomLevel, this.SceneCanvas.CanvasSize, this.ActualWidth, this.ActualHeight }, typeof(double), null, System.Globalization.CultureInfo.CurrentCulture);

                // Updated before scrolling, so each move applies only the movement since the
                // previous event.
                this.LastDragPoint = posNow;

                // Offsets move opposite to the mouse: dragging 30 pixels right lowers the
                // horizontal offset by 30, so the content follows the cursor.
                this.scrollViewer.ScrollToHorizontalOffset(this.scrollViewer.HorizontalOffset - dX);
                this.scrollViewer.ScrollToVerticalOffset(this.scrollViewer.VerticalOffset - dY);
            }
        }

        private void theCanvas_MouseRightButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            ((ViewProperties)System.Windows.Application.Current.Resources["ViewProperties"]).SetActiveViewToScene.Execute(null);
            // The right button always pans, whatever the left-button action is set to.
            this.StartScrolling(sender, e);
        }

        private void theCanvas_MouseRightButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            this.StopScrolling(e);
        }

        private void theCanvas_PreviewMouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            this.scrollViewer.Cursor = System.Windows.Input.Cursors.Arrow;
            ((System.Windows.UIElement)this.scrollViewer).ReleaseMouseCapture();
            this.ScrollLastDragPoint = null;
        }

        private void Zoom(int value)
        {
            // A negative delta zooms out; zero or positive zooms in.
            if (value < 0)
            {
                ((ViewProperties)System.Windows.Application.Current.Resources["ViewProperties"]).Zoom(System.Windows.Input.Key.Subtract);
            }
            else
            {
                ((ViewProperties)System.Windows.Application.Current.Resources["ViewProperties"]).Zoom(System.Windows.Input.Key.Add);
            }
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        #region Not Currently Used
        private void scrollViewer_PreviewMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
        }
        #endregion // Not Currently Used

        private void root_KeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
            switch (e.Key)
            {
                case System.Windows.Input.Key.Add:
                case System.Windows.Input.Key.Subtract:
                case System.Windows.Input.Key.OemPlus:
                case System.Windows.Input.Key.OemMinus:
                    // Clearing the stored wheel position makes scrollViewer_ScrollChanged keep the
                    // viewport centre fixed for a keyboard zoom. The numpad and main-keyboard plus
                    // and minus keys are passed through as they are.
                    if (sender is SceneView)
                    {
                        ((SceneCanvas)System.Windows.Application.Current.Resources["SceneCanvas"]).LastMousePositionOnTarget = null;
                        ((ViewProperties)System.Windows.Application.Current.Resources["ViewProperties"]).Zoom(e.Key);

                        e.Handled = true;
                    }

                    break;
                default:
                    break;
            }
        }
    }
}
