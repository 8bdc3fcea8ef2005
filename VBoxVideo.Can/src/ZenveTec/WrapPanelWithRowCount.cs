using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;

namespace ZenveTec
{
    /// <summary>
    /// Counts the wrapped rows and writes each child's zero-based row index into its Tag.
    /// </summary>
    public class WrapPanelWithRowCount : WrapPanel, INotifyPropertyChanged
    {
        public WrapPanelWithRowCount()
        {
            SizeChanged += WrapPanelWithRowCount_SizeChanged;
        }

        ~WrapPanelWithRowCount()
        {
            SizeChanged -= WrapPanelWithRowCount_SizeChanged;
        }

        /// <summary>
        /// Recounts on every size change, because a new width can move children onto other rows.
        /// </summary>
        private void WrapPanelWithRowCount_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            double height = 0;
            if (Children.Count == 0)
            {
                RowCount = 0;
                RaisePropertyChanged(nameof(RowCount));
                return;
            }

            RowCount = 0;
            // The row height comes from the first child only. A child starts a new row when its
            // top lies below the current row's top plus that height.
            double currentPosition = Children[0].TranslatePoint(new Point(0, 0), this).Y;
            if (Children[0] is FrameworkElement childElement)
            {
                height = childElement.ActualHeight;
            }

            foreach (UIElement child in Children)
            {
                double yPosition = child.TranslatePoint(new Point(0, 0), this).Y;
                if (yPosition > currentPosition + height)
                {
                    currentPosition = yPosition;
                    if (Children[0] is FrameworkElement item)
                    {
                        height = item.ActualHeight;
                    }
                    RowCount++;
                }

                if (child is FrameworkElement element)
                {
                    // Tag is written only when it is missing, is not an int, or holds a different
                    // row, so unchanged children are left alone.
                    if (element.Tag is int tag)
                    {
                        if (tag != RowCount)
                        {
                            element.Tag = RowCount;
                        }
                    }
                    else
                    {
                        element.Tag = RowCount;
                    }
                }
            }
            RaisePropertyChanged(nameof(RowCount));
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// RowCount is the index of the last row, so a single row gives 0, and an empty panel also
        /// gives 0.
        /// </summary>
        public int RowCount { get; private set; }

        private void RaisePropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
