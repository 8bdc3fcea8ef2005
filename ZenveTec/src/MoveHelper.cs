namespace ZenveTec
{
  using System.Collections.Generic;
  using System.Windows;
  using System.Windows.Controls;
  using System.Windows.Input;
  using Racelogic.WPF.Utilities;

  /// <summary>
  /// This uses the drag and drop utility to allow for ellments to be moved anywhere on the scene canvas.
  /// </summary>
  public class MoveHelper
  {
    /// <summary>
    /// This is a list of the elements that can be moved.
    /// </summary>
    private static Dictionary<FrameworkElement, Point> elementsThatCanBeMovedNow = new Dictionary<FrameworkElement, Point>();

    /// <summary>
    /// Checks a new position (element, left, top) and returns the one to use; the elements set
    /// it, so that a moved element stays where the scene allows it.
    /// </summary>
    internal static System.Func<FrameworkElement, double, double, Point> CheckLocation { get; set; }

    /// <summary>
    /// Identify the IsMovable property.
    /// </summary>
    public static readonly DependencyProperty IsMovableProperty =
      DependencyProperty.RegisterAttached(
      "IsMovable",
      typeof(bool),
      typeof(MoveHelper),
      new UIPropertyMetadata(false, IsMovableChanged));

    /// <summary>
    /// Identify the HorizontalAlignment property.
    /// </summary>
    public static readonly DependencyProperty HorizontalAlignmentProperty =
      DependencyProperty.RegisterAttached(
      "HorizontalAlignment",
      typeof(uint),
      typeof(MoveHelper),
      new PropertyMetadata((uint)1));

    /// <summary>
    /// Identify the VerticalAlignment property.
    /// </summary>
    public static readonly DependencyProperty VerticalAlignmentProperty =
      DependencyProperty.RegisterAttached(
      "VerticalAlignment",
      typeof(uint),
      typeof(MoveHelper),
      new PropertyMetadata((uint)1));

    /// <summary>
    /// This tells the drag and drop utility to clear the element list which is acquired after mouse down, 
    /// and before mouse move and up.
    /// </summary>
    public static void ClearElementsThatCanBeMoved()
    {
      // Call this when a drag may end without a mouse-up reaching the element, otherwise a stale
      // entry keeps the element following the mouse on its next move.
      elementsThatCanBeMovedNow.Clear();
    }

    /// <summary>
    /// This retrieves the IsMovable property of an element.
    /// </summary>
    /// <param name="obj">This is the element to check for.</param>
    /// <returns>From this it is determined if the element can be dragged and dropped.</returns>
    public static bool GetIsMovable(DependencyObject obj)
    {
      return (bool)obj.GetValue(IsMovableProperty);
    }

    /// <summary>
    /// This sets the IsMovable property of an element.
    /// </summary>
    /// <param name="obj">This is the element to check for.</param>
    /// <param name="value">The value of the element to set.</param>
    public static void SetIsMovable(DependencyObject obj, bool value)
    {
      obj.SetValue(IsMovableProperty, value);
    }

    /// <summary>
    /// This is used to subscribe to either the Move up, down or move events of either of an element.
    /// </summary>
    /// <param name="d">This is the element.</param>
    /// <param name="e">This specifies whether the property has been enabled or disabled, and hence 
    /// be detemined if the subscribers should be added or removed.</param>
    private static void IsMovableChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      FrameworkElement element = d as FrameworkElement;
      if (element != null)
      {
        if ((bool)e.NewValue)
        {
          element.PreviewMouseDown += OnPreviewMouseDown;
          element.PreviewMouseUp += OnPreviewMouseUp;
          element.PreviewMouseMove += OnPreviewMouseMove;
        }
        else
        {
          element.PreviewMouseDown -= OnPreviewMouseDown;
          element.PreviewMouseUp -= OnPreviewMouseUp;
          element.PreviewMouseMove -= OnPreviewMouseMove;

          // Clearing every entry, not just this element's, also drops any drag another element has
          // in progress when one element stops being movable.
          elementsThatCanBeMovedNow.Clear();
        }
      }
    }

    /// <summary>
    /// This is for subscribing top the canvas mouse move event.
    /// </summary>
    /// <param name="sender">This is the element which is doing the mouse moving.</param>
    /// <param name="args">Arguments passed in containing the mouse position.</param>
    private static void OnPreviewMouseMove(object sender, MouseEventArgs args)
    {
      FrameworkElement senderElement = sender as FrameworkElement;
      // The cast assumes a Canvas parent: another Panel as parent throws, and the null check only
      // covers an element with no parent.
      Canvas parentCanvas = (Canvas)senderElement.Parent;
      if (parentCanvas != null)
      {
        // Moves only act between a mouse-down that was not suppressed and the matching mouse-up,
        // because only mouse-down adds the entry.
        if (elementsThatCanBeMovedNow.ContainsKey(senderElement))
        {
          Point mouseStartPosition = elementsThatCanBeMovedNow[senderElement];
          Point mousePosition = args.GetPosition(parentCanvas);
          // The stored point is the grab offset inside the element, so subtracting it keeps the
          // same spot under the cursor. For example, grabbing at (10, 5) with the mouse at (110,
          // 50) on the canvas gives left 100 and top 45.
          double left = mousePosition.X - mouseStartPosition.X;
          double top = mousePosition.Y - mouseStartPosition.Y;
          if (left < 0)
          {
            left = 0;
          }

          if (top < 0)
          {
            top = 0;
          }

          // The far-edge clamp runs after the zero clamp, so an element wider or taller than the
          // canvas ends up with a negative left or top, aligned to the far edge.
          if (left > parentCanvas.ActualWidth - senderElement.ActualWidth)
          {
            left = parentCanvas.ActualWidth - senderElement.ActualWidth;
          }

          if (top > parentCanvas.ActualHeight - senderElement.ActualHeight)
          {
            top = parentCanvas.ActualHeight - senderElement.ActualHeight;
          }

          if (CheckLocation != null)
          {
            Point checkedLocation = CheckLocation(senderElement, left, top);
            left = checkedLocation.X;
            top = checkedLocation.Y;
          }

          Canvas.SetLeft(senderElement, left);
          Canvas.SetTop(senderElement, top);
        }
      }
    }

    /// <summary>
    /// This is for subscribing top the canvas mouse up event.
    /// </summary>
    /// <param name="sender">This is the element which is doing the mouse moving.</param>
    /// <param name="args">Arguments passed in containing the mouse position.</param>
    private static void OnPreviewMouseUp(object sender, MouseButtonEventArgs args)
    {
      FrameworkElement senderElement = sender as FrameworkElement;
      Canvas parentCanvas = (Canvas)senderElement.Parent;
      if (parentCanvas != null)
      {
        if (elementsThatCanBeMovedNow.ContainsKey(senderElement))
        {
          elementsThatCanBeMovedNow.Remove(senderElement);
          // Releasing capture ends the capture taken on mouse-down, so later mouse events go back
          // to whatever is under the cursor.
          Mouse.Capture(null);
        }
      }
    }

    /// <summary>
    /// This is for subscribing top the canvas mouse down event.
    /// </summary>
    /// <param name="sender">This is the element which is doing the mouse down clicks.</param>
    /// <param name="args">Arguments passed in containing the mouse position.</param>
    private static void OnPreviewMouseDown(object sender, MouseButtonEventArgs args)
    {
      FrameworkElement senderElement = sender as FrameworkElement;
      Canvas parentCanvas = (Canvas)senderElement.Parent;
      if (parentCanvas != null)
      {
        FrameworkElement source = args.OriginalSource as FrameworkElement;
        if (source != null)
        {
          // Don't drag if a CheckBox or button checkbutton is clicked.
          if (source.FindVisualParent<CheckBox>() != null
            || source.FindVisualParent<Button>() != null || source.FindVisualParent<TextBox>() != null)
          {
            return;
          }

          if (source.FindVisualParent<RadioButton>() != null)
          {
            return;
          }
        }

        // The check keeps a second button press during a drag from calling Add with the same key,
        // which would throw, and keeps the original grab offset.
        if (!elementsThatCanBeMovedNow.ContainsKey(senderElement))
        {
          // Measured relative to the element itself, this is the grab offset used by every later
          // move.
          Point mousePosition = args.GetPosition(senderElement);
          elementsThatCanBeMovedNow.Add(senderElement, mousePosition);
          // Capturing the mouse keeps move and up events coming to this element even when the
          // cursor leaves it during a fast drag.
          Mouse.Capture(senderElement);
        }
      }
    }

    /// <summary>
    /// Used to retieve the current HorizontalAlignment value.
    /// </summary>
    /// <param name="obj">The element type.</param>
    /// <returns>The current HorizontalAlignment value.</returns>
    public static uint GetHorizontalAlignment(DependencyObject obj)
    {
      return (uint)obj.GetValue(HorizontalAlignmentProperty);
    }

    /// <summary>
    /// Used to set the HorizontalAlignment value.
    /// </summary>
    /// <param name="obj">The element type.</param>
    /// <param name="value">The value to set.</param>
    public static void SetHorizontalAlignment(DependencyObject obj, uint value)
    {
      obj.SetValue(HorizontalAlignmentProperty, value);
    }

    /// <summary>
    /// Used to retieve the current VerticalAlignment value.
    /// </summary>
    /// <param name="obj">The element type.</param>
    /// <returns>The current VerticalAlignment value.</returns>
    public static uint GetVerticalAlignment(DependencyObject obj)
    {
      return (uint)obj.GetValue(VerticalAlignmentProperty);
    }

    /// <summary>
    /// Used to set the VerticalAlignment value.
    /// </summary>
    /// <param name="obj">The element type.</param>
    /// <param name="value">The value to set.</param>
    public static void SetVerticalAlignment(DependencyObject obj, uint value)
    {
      obj.SetValue(VerticalAlignmentProperty, value);
    }
  }
}
