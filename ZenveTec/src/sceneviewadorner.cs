/*
 * Draws a dashed rubber-band rectangle over the scene canvas while the left button drags in Select
 * mode, and passes its corners to SceneCanvas.CheckForTemporaryGroup on each move. Its handlers on
 * the adorned element are re-wired whenever SceneLeftMouseButtonAction or SelectedElement changes,
 * so the button handlers exist only while Select mode is active and nothing is selected. On
 * release, the first temporary-group entry becomes the selected element, and every available
 * element is asked to check the group.
 */
namespace ZenveTec
{
    using Racelogic.WPF.Utilities;

    internal class SceneViewAdorner : System.Windows.Documents.Adorner
    {
        /// <summary>
        /// Same application resource; MouseMove uses this field, while the other members look it up
        /// again.
        /// </summary>
        private readonly SceneCanvas SceneCanvas = (SceneCanvas)System.Windows.Application.Current.Resources["SceneCanvas"];

        internal SceneViewAdorner(System.Windows.UIElement element)
            : base(element)
        {
            this.StartPosition = null;
            this.EndPosition = null;

            SceneCanvas sc = (SceneCanvas)System.Windows.Application.Current.Resources["SceneCanvas"];

            sc.PropertyChanged += (s, e) =>
            {
                if (string.Equals(e.PropertyName, "SceneLeftMouseButtonAction"))
                {
                    if (sc.SceneLeftMouseButtonAction == SceneLeftMouseButtonActionType.Select)
                    {
                        this.AddHandlers(element);
                    }
                    else
                    {
                        this.RemoveHandlers(element);
                    }
                }
                else if (string.Equals(e.PropertyName, "SelectedElement"))
                {
                    if (sc.SelectedElement != null)
                    {
                        this.RemoveHandlers(element);
                    }
                    else
                    {
                        this.AddHandlers(element);
                    }
                }
            };

            // Initial wiring; AddHandlers itself decides whether the button handlers apply.
            this.AddHandlers(element);
        }

        private System.Windows.Point? EndPosition { get; set; }

        private System.Windows.Point? StartPosition { get; set; }

        protected override void OnRender(System.Windows.Media.DrawingContext drawingContext)
        {
            // StartPosition exists only between press and release, so plain moves draw nothing.
            // Rect accepts two corners in any order, so a drag in any direction gives a normal
            // rectangle.
            if (this.StartPosition.HasValue)
            {
                if (this.EndPosition.HasValue)
                {
                    System.Windows.Media.Pen pen = new System.Windows.Media.Pen((System.Windows.Media.SolidColorBrush)System.Windows.Application.Current.Resources["ImagesMainColourBrush"], 2);
                    pen.DashStyle = System.Windows.Media.DashStyles.Dash;

                    drawingContext.DrawRectangle(null, pen, new System.Windows.Rect(this.StartPosition.Value, this.EndPosition.Value));
                    pen = null;
                }
            }
        }

        private void AddHandlers(System.Windows.UIElement element)
        {
            SceneCanvas sceneCanvas = (SceneCanvas)System.Windows.Application.Current.Resources["SceneCanvas"];
            // Removing before adding keeps repeated calls from subscribing twice; removing a
            // handler that is not attached does nothing.
            element.PreviewMouseLeftButtonDown -= this.SceneViewAdorner_PreviewMouseLeftButtonDown;
            element.PreviewMouseLeftButtonUp -= this.SceneViewAdorner_PreviewMouseLeftButtonUp;
            element.MouseMove -= this.SceneViewAdorner_MouseMove;
            element.LostMouseCapture -= this.element_LostMouseCapture;
            // Button handlers are attached only in Select mode with nothing selected, while the
            // move and lost-capture handlers are always re-attached.
            if (sceneCanvas.SelectedElement == null && sceneCanvas.SceneLeftMouseButtonAction == SceneLeftMouseButtonActionType.Select)
            {
                element.PreviewMouseLeftButtonDown += this.SceneViewAdorner_PreviewMouseLeftButtonDown;
                element.PreviewMouseLeftButtonUp += this.SceneViewAdorner_PreviewMouseLeftButtonUp;
            }

            element.MouseMove += this.SceneViewAdorner_MouseMove;
            element.LostMouseCapture += this.element_LostMouseCapture;
        }

        // Had this problem where if using scroll mouse button action for left mouse button, as soon as you moved the mouse it would draw the border around the selected element even though we were clicking somewhere else on the canvas
        private void element_LostMouseCapture(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // Clears the rectangle whenever capture is lost, such as when a scroll drag takes the
            // mouse.
            this.StartPosition = null;
            this.EndPosition = null;
            this.InvalidateVisual();
        }

        private void RemoveHandlers(System.Windows.UIElement element)
        {
            element.PreviewMouseLeftButtonDown -= this.SceneViewAdorner_PreviewMouseLeftButtonDown;
            element.PreviewMouseLeftButtonUp -= this.SceneViewAdorner_PreviewMouseLeftButtonUp;
            element.MouseMove -= this.SceneViewAdorner_MouseMove;
            element.LostMouseCapture -= this.element_LostMouseCapture;
        }

        private void SceneViewAdorner_PreviewMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (((SceneCanvas)System.Windows.Application.Current.Resources["SceneCanvas"]).SceneLeftMouseButtonAction == SceneLeftMouseButtonActionType.Select)
            {
                // Capture ensures the release and later moves still arrive here even outside the
                // element.
                System.Windows.Input.Mouse.Capture(this.AdornedElement);
                this.StartPosition = e.GetPosition(this.AdornedElement);
            }
        }

        private void SceneViewAdorner_PreviewMouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            System.Windows.Input.Mouse.Capture(null);
            this.StartPosition = null;
            this.EndPosition = null;

            SceneCanvas sceneCanvas = (SceneCanvas)System.Windows.Application.Current.Resources["SceneCanvas"];
            // An empty group leaves the selection unchanged; otherwise the first entry's target
            // becomes selected and gets keyboard focus.
            if (sceneCanvas.TemporaryGroup.Count > 0)
            {
                sceneCanvas.SelectedElement = (Element)sceneCanvas.TemporaryGroup[0].Target;
                MoveHelper.ClearElementsThatCanBeMoved();
                System.Windows.Input.Keyboard.Focus(sceneCanvas.SelectedElement);

                foreach (Element element in sceneCanvas.AvailableElements)
                {
                    // Every available element checks itself against the final group.
                    element.CheckForGroup(sceneCanvas.TemporaryGroup, true);
                }
            }

            this.InvalidateVisual();
        }

        private void SceneViewAdorner_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // EndPosition tracks every move, but OnRender ignores it until a press sets
            // StartPosition.
            this.EndPosition = e.GetPosition(this.AdornedElement);
            this.InvalidateVisual();

            if (this.StartPosition.HasValue)
            {
                if (this.EndPosition.HasValue)
                {
                    // The group is recomputed on every move from the current corners.
                    this.SceneCanvas.CheckForTemporaryGroup(this.StartPosition, this.EndPosition);
                }
            }
        }
    }
}
