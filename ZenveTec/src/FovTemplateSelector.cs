/*
 * Picks a data template for a combo box, walking up the visual tree from the item's container so
 * that entries in the open drop-down list get ItemTemplate and the closed box's selection display
 * gets SelectedTemplate.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace ZenveTec;

internal class FovTemplateSelector : DataTemplateSelector
{
    public DataTemplate? ItemTemplate { get; set; }
    public DataTemplate? SelectedTemplate { get; set; }

    public override DataTemplate? SelectTemplate(object item, DependencyObject container)
    {
        DependencyObject? visualTreeItem = container;

        while (visualTreeItem is not null && visualTreeItem is not ComboBoxItem && visualTreeItem is not ComboBox)
        {
            visualTreeItem = VisualTreeHelper.GetParent(visualTreeItem);
        }

        // If the walk reaches the ComboBox or the tree root before any ComboBoxItem, the selection
        // template is used.
        return visualTreeItem is ComboBoxItem ? ItemTemplate : SelectedTemplate;
    }
}
