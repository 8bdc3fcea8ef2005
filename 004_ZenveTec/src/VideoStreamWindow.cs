using System.Windows;

namespace ZenveTec;

/// <summary>
/// The window that the preview's start-stream button opens. What it shows (the logger's live
/// stream) is the work of a later step; for now it is an empty window.
/// </summary>
public class VideoStreamWindow : Window
{
}
