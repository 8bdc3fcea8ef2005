/*
 * Lists scene files from the library, filtered by the library's filter and search text, and loads
 * the one the user picks. Hovering over an entry shows the PNG stored beside that file as the
 * scene canvas preview, and leaving the entry clears it. The control binds to its first
 * LibraryElement data context, refreshes the list's default view when "Filter" or "TextSearch"
 * changes, and tells the library which entry is left when exactly one matches. The owner calls
 * StopListeningForLibraryPropertyChanged to detach.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Shapes;
using System.Windows.Threading;
using ActiproSoftware.Windows.Controls;

namespace ZenveTec
{
	/// <summary>
	/// Interaction logic for FileSubMenuItem.xaml
	/// </summary>
	public partial class FileSubMenuItem : UserControl, IListenForLibraryPropertyChanged
	{
		private LibraryElement Library
		{
			get;
			set;
		}
		/// <summary>
		/// The shared scene canvas from the application resources, whose preview the hover handlers
		/// set.
		/// </summary>
		private readonly SceneCanvas SceneCanvas = (SceneCanvas)Application.Current.Resources["SceneCanvas"];

		public FileSubMenuItem()
		{
			InitializeComponent();
			DataContextChanged += new DependencyPropertyChangedEventHandler(FileSubMenuItem_DataContextChanged);
			LayoutUpdated += new EventHandler(FileSubMenuItem_LayoutUpdated);
		}

		public void StopListeningForLibraryPropertyChanged()
		{
			if (null != Library)
			{
				Library.PropertyChanged -= new PropertyChangedEventHandler(Library_PropertyChanged);
			}
		}

		private void FileSubMenuItem_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			// Unhooks itself, so only the first data context is bound; it is expected to be a
			// LibraryElement.
			DataContextChanged -= new DependencyPropertyChangedEventHandler(FileSubMenuItem_DataContextChanged);
			Library = DataContext as LibraryElement;
			Library.PropertyChanged += new PropertyChangedEventHandler(Library_PropertyChanged);

			Library.TextSearch = "";
		}

		private void FileSubMenuItem_LayoutUpdated(object sender, EventArgs e)
		{
			// Repeats on each layout pass until the list has an items source, and so a view; it
			// then unhooks.
			if (RefreshView())
			{
				LayoutUpdated -= new EventHandler(FileSubMenuItem_LayoutUpdated);
			}
		}

		private void Grid_MouseLeave(object sender, MouseEventArgs e)
		{
			SceneCanvas.ScenePreviewSource = null;
		}

		private void Grid_MouseEnter(object sender, MouseEventArgs e)
		{
			// Each row's DataContext is a list entry whose key is a file path; its preview is the
			// same path with a ".PNG" extension.
			SceneCanvas.ScenePreviewSource = Element.GetImageSource(System.IO.Path.ChangeExtension(((KeyValuePair<string, System.Windows.Media.ImageSource>)((Grid)sender).DataContext).Key, ".PNG"), false);
		}

		private bool RefreshView()
		{
			// Null while the list has no ItemsSource; the filter is set once and reused by every
			// refresh.
			var view = System.Windows.Data.CollectionViewSource.GetDefaultView(this.view.ItemsSource);

			if (null != view)
			{
				if (null == view.Filter)
				{
					view.Filter = new Predicate<object>(UserFilter);
				}

				view.Refresh();

				var results = view.Cast<KeyValuePair<string, System.Windows.Media.ImageSource>>();

				// Only a single remaining match becomes the filtered element; zero or several
				// matches report null.
				if (1 == results.Count())
				{
					Library.SetFilteredElement(results.First());
				}
				else
				{
					Library.SetFilteredElement(null);
				}
			}
			return (view != null);
		}

		private void Library_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			switch (e.PropertyName)
			{
				case "Filter":
				case "TextSearch":
					RefreshView();
					break;
			}
		}

		private bool UserFilter(object item)
		{
			return LibraryElement.FilterElement(Library, item);
		}

		private void view_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			// Loads only when exactly one item was newly selected and the command accepts it.
			if (e.AddedItems.Count == 1 && Library.LoadLibraryElement.CanExecute(e.AddedItems[0])) Library.LoadLibraryElement.Execute(e.AddedItems[0]);
		}
	}
}
