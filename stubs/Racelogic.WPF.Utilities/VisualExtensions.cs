// Stand-in for the outside library's extension methods in Racelogic.WPF.Utilities (not served by any registry).
// FindVisualParent: the nearest ancestor of a type; RemoveAllAdorners: takes every adorner off an element.
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

namespace Racelogic.WPF.Utilities
{
    public static class VisualExtensions
    {
        /// <summary>The element itself when it is a T, else its nearest visual (or logical) ancestor that is a T, or null.</summary>
        public static T FindVisualParent<T>(this DependencyObject element) where T : DependencyObject
        {
            DependencyObject current = element;
            while (current != null)
            {
                if (current is T found)
                {
                    return found;
                }

                current = current is Visual ? VisualTreeHelper.GetParent(current) : LogicalTreeHelper.GetParent(current);
            }

            return null;
        }

        /// <summary>Removes from the layer every adorner placed on <paramref name="element"/>.</summary>
        public static void RemoveAllAdorners(this AdornerLayer layer, UIElement element)
        {
            Adorner[] adorners = layer?.GetAdorners(element);
            if (adorners == null)
            {
                return;
            }

            foreach (Adorner adorner in adorners)
            {
                layer.Remove(adorner);
            }
        }
    }
}
