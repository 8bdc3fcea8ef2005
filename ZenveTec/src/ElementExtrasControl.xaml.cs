/*
 * Names an element after the value picked in a combo box: counting existing save names that begin
 * with that value gives a numeric suffix, which is then raised until no other element on the
 * shared SceneCanvas resource holds the name.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using ZenveTec.Settings;

namespace ZenveTec
{
    /// <summary>
    /// Interaction logic for ElementExtrasControl.xaml
    /// </summary>
    public partial class ElementExtrasControl : UserControl
    {
        public ElementExtrasControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Acts only when exactly one item was added and the control's DataContext is an Element.
        /// Example: picking "Speed" while "Speed" and "Speed_1" exist gives a count of 2 and the
        /// name "Speed_2". If another element already holds "Speed_2", the loop moves on to
        /// "Speed_3". The count is a prefix match, so the element being renamed is counted too if
        /// its own name starts with the value.
        /// </summary>
        private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count == 1)
            {
                // ReSharper disable once PatternAlwaysOfType
                if (DataContext is Element elm)
                {
                    string propertyValue = e.AddedItems[0].ToString();

                    SceneCanvas sc = (SceneCanvas)Application.Current.Resources["SceneCanvas"];

                    int numberOfSimilarNames = 0;
                    foreach (Element element in sc.AvailableElements.Where(x => x.SaveName.StartsWith(propertyValue)))
                    {
                        numberOfSimilarNames++;
                    }

                    string saveName = e.AddedItems[0].ToString() + (numberOfSimilarNames > 0 ? "_" + numberOfSimilarNames : "");
                    // A name already held by another element is skipped by raising the suffix.
                    while (sc.AvailableElements.Any(x => x != elm && x.SaveName == saveName))
                    {
                        numberOfSimilarNames++;
                        saveName = propertyValue + "_" + numberOfSimilarNames;
                    }
                    elm.SaveName = saveName;
                }
            }
        }
    }
}
